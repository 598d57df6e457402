using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

using Pridevex.ZWave.Application;
using Pridevex.ZWave.Logging;
using Pridevex.Framework;

namespace Pridevex.ZWave.ZWaveHAL
{
    /// <summary>
    /// This is the class is used to convert a byte[] into an hex string and vice versa
    /// </summary>
    public class ByteArrayToStringTypeConverter : TypeConverter
    {
        private ParamValue mParameterWrapper = null;

        public ByteArrayToStringTypeConverter(ParamValue parameterWrapper)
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
            // The result is a List<byte>, not a byte[], so ConvertTo can turn it back. Spaces are
            // stripped before parsing, so "01 A2" becomes "01A2" and then [0x01, 0xA2].
            if (value is string)
            {
                List<byte> convertedValue = new List<byte>();
                
                // Any parse exception, or a null result from FromHexString, yields an empty list
                // rather than an error.
                try
                {
                    string hex = ((string)value).Replace(" ", "");
                    byte[] bytes = Tools.FromHexString(hex);
                    if (bytes != null)
                    {
                        convertedValue = new List<byte>(bytes);
                    }
                }
                catch
                {
                }
                return convertedValue;
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Only an exact List<byte> is formatted as hex. A byte[] or any other type falls
            // through to the base converter.
            if (
                    (value != null) &&
                    (destinationType == typeof(System.String)) &&
                    (value.GetType().Equals(typeof(List<byte>)))
                )
            {
                return Tools.GetHex( (List<byte>)value );
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
