using System;
using System.ComponentModel;
using System.Globalization;

using Pridevex.ZWave.Application;

namespace Pridevex.ZWave.ZWaveHAL
{
    /// <summary>
    /// This is the class is used to convert a string to string
    /// </summary>
    public class StringTypeConverter : TypeConverter
    {    
        private ParamValue mParameterWrapper = null;

        public StringTypeConverter(ParamValue parameterWrapper)
        {
            mParameterWrapper = parameterWrapper;            
        }

        /// <summary>
        /// Overrides the CanConvertFrom method of TypeConverter.
        /// The ITypeDescriptorContext interface provides the context for the
        /// conversion. Typically, this interface is used at design time to 
        /// provide information about the design-time container.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(System.String))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Overrides the ConvertFrom method of TypeConverter.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Strings pass through unchanged. Other source types go to the base converter.
            if (value is string)
            {
                return (string)value;                
            }
            return base.ConvertFrom(context, culture, value);
        }
        /// <summary>
        /// Overrides the ConvertTo method of TypeConverter.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // A non-null value is returned as the same object, without calling ToString. This
            // holds even when the value is not a string.
            if (
                (value != null) &&
                (destinationType == typeof(System.String))
                )
            {
                return value;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
