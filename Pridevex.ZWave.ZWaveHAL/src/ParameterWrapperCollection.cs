/*
 * Presents a list of ParamValue items to property-grid style consumers by implementing
 * ICustomTypeDescriptor. Each item shows up as a property named "#0", "#1" and so on.
 * GetProperties builds one descriptor per index, and each descriptor looks its item up again on
 * every access, so it always sees whatever currently sits at that index. The descriptor maps
 * between stored bytes and display values. Grouped items are returned as they are, CHAR items as
 * ASCII strings, and all others as byte lists. SetValue writes edits back, shaped by the Bits,
 * Size, SizeReference and Param1 fields of the parameter definition.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Text;

using Pridevex.ZWave.Enums;
using Pridevex.ZWave;
using Pridevex.ZWave.Application;
using Pridevex.Framework;

namespace Pridevex.ZWave.ZWaveHAL
{
	public class ParameterWrapperCollection : CollectionBase, ICustomTypeDescriptor
	{
		private string mName;

		public ParameterWrapperCollection()
		{
		}

		/// <summary>
		/// Items are added in list order. A null list throws when the foreach starts.
		/// </summary>
		public ParameterWrapperCollection(List<ParamValue> arr)
		{
			foreach (ParamValue parameterWrapper in arr)
			{
				Add(parameterWrapper);
			}
		}

		public ParameterWrapperCollection(List<ParamValue> arr, string name)
			:this(arr)
		{
			Name = name;
		}
		
		public string Name {
			get { return mName; }
			set { mName = value; }
		}

		public void Add(ParamValue parameterWrapper)
		{
			List.Add(parameterWrapper);
		}
		
		public void Remove(ParamValue parameterWrapper)
		{
			List.Remove(parameterWrapper);
		}
		
		public void Sort()
		{
		}
		
		public ParamValue this [int index]
		{ 
			get 
			{ 
				// Items are kept as objects by CollectionBase, so they are cast back here. An
				// index out of range throws.
				return (ParamValue)this.List[index]; 
			} 
		}
		
		public AttributeCollection GetAttributes()
		{
			// Passing true bypasses this custom descriptor, so TypeDescriptor does not call back
			// into this class and loop forever.
			return TypeDescriptor.GetAttributes(this, true);
		}
		
		public string GetClassName()
		{
			return TypeDescriptor.GetClassName(this, true);
		}
		
		public string GetComponentName()
		{
			return TypeDescriptor.GetComponentName(this, true);
		}
		
		public TypeConverter GetConverter()
		{
			return TypeDescriptor.GetConverter(this, true);
		}
		
		public EventDescriptor GetDefaultEvent()
		{
			return TypeDescriptor.GetDefaultEvent(this, true);
		}
		
		public PropertyDescriptor GetDefaultProperty()
		{
			return TypeDescriptor.GetDefaultProperty(this, true);
		}
		
		public object GetEditor(Type editorBaseType)
		{
			return TypeDescriptor.GetEditor(this, editorBaseType, true);
		}
		
		public EventDescriptorCollection GetEvents(Attribute[] attributes)
		{
			return TypeDescriptor.GetEvents(this, attributes, true);
		}
		
		public EventDescriptorCollection GetEvents()
		{
			return TypeDescriptor.GetEvents(this, true);
		}
		
		public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			// The attribute filter is ignored, and the full per-item property set is returned.
			return GetProperties();
		}
		
		public PropertyDescriptorCollection GetProperties()
		{
			PropertyDescriptorCollection retval = new PropertyDescriptorCollection(null);

			// One descriptor per position. Indices are fixed when created, so removing items later
			// shifts which item an older descriptor reads.
			for (int i = 0; i < List.Count; i++)
			{
				ParameterWrapperCollectionPropertyDescriptor pd = new ParameterWrapperCollectionPropertyDescriptor(this, i);
				retval.Add(pd);
			}

			return retval;
		}

		public object GetPropertyOwner(PropertyDescriptor propertyDescriptor)
		{
			return this;
		}

		public List<ParamValue> ToParamValueList()
		{
			List<ParamValue> retval = new List<ParamValue>();
			foreach (ParamValue pv in this)
				retval.Add(pv);
			return retval;
		}
		
		public override string ToString()
		{
			// Returns null when the collection was built without a name.
			return Name;
		}
	}

	public class ParameterWrapperCollectionPropertyDescriptor : PropertyDescriptor
	{
		private ParameterWrapperCollection collection = null;
		ASCIIEncoding ascii = new ASCIIEncoding();
		
		private int index = -1;

		/// <summary>
		/// The property name is built from the index, for example index 2 becomes "#2".
		/// </summary>
		public ParameterWrapperCollectionPropertyDescriptor(ParameterWrapperCollection coll, int idx)
			: base("#" + idx.ToString(), null)
		{
			this.collection = coll;
			this.index = idx;
		}

		public override bool CanResetValue(object component)
		{
			return true;
		}

		public override Type ComponentType
		{
			get { return this.collection.GetType(); }
		}
	 
		public override object GetValue(object component)
		{
			ParamValue param = this.collection[index];
			// An item that already holds sub-values is returned itself, so the grid can expand it
			// as a group.
			if (param.ParamValues != null && param.ParamValues.Count > 0)
			{
				return param;
			}
			if (param.ParamDefinition.Type == zwParamType.CHAR)
			{
				if (param.ByteValueList != null && param.ByteValueList.Count > 0)
				{
					// ASCII decoding. Bytes above 0x7F come out as '?'.
					return ascii.GetString(param.ByteValueList.ToArray());
				}
				return "";
			}
			return param.ByteValueList;
		}

		public override bool IsReadOnly
		{
			get { return false; }
		}

		public override Type PropertyType
		{
			get
			{
				ParamValue param = this.collection[index];
				// Grouped items report a list type. All others report string, with the Converter
				// handling the conversion.
				if (param.ParamValues != null && param.ParamValues.Count > 0)
				{
					return typeof(List<ParameterWrapperCollection>);
				}
				return typeof(string);
			}
		}

		public override void ResetValue(object component)
		{
		}

		/// <summary>
		/// Set the value. Validation not done here.
		/// </summary>
		/// <param name="component"></param>
		/// <param name="value"></param>
		public override void SetValue(object component, object value)
		{
			ParamValue param = this.collection[index];
			ParamValue pv;
			// Definitions with sub-parameters ignore the incoming value. The first time through,
			// they create exactly one group entry that holds one fresh value per sub-parameter.
			if (param.ParamDefinition.Param1 != null && param.ParamDefinition.Param1.Count>0)
			{
				if (param.ParamValues == null || param.ParamValues.Count == 0)
				{
					param.ParamValues = new List<ParamValue>();
					pv = ParamValue.CreateParamValue(param.ParamDefinition);
					pv.ParamValues = new List<ParamValue>();
					foreach (Param subParam in pv.ParamDefinition.Param1)
					{
						pv.ParamValues.Add(ParamValue.CreateParamValue(subParam));
					}
					param.ParamValues.Add(pv);
				}
			}
			else if ((param.ParamDefinition.SizeReference == null && param.ParamDefinition.Bits > 8) || param.ParamDefinition.Size>0)
			{
				// Byte count is Bits/8, multiplied by Size when Size is positive. For example,
				// Bits 16 and Size 0 gives 2 bytes, and Bits 8 and Size 4 gives 4 bytes.
				int size = param.ParamDefinition.Bits/8;
				if (param.ParamDefinition.Size > 0)
				{
					size *= param.ParamDefinition.Size;
				}
				this.collection[index].ByteValueList.Clear();

				int idx = 0;
				int miss = 0;

				if (param.ParamDefinition.Type == zwParamType.CHAR)
				{
					string s = (string)value;
					if (param.ParamDefinition.ParentCmd.Name.StartsWith("USER_CODE"))
					{
						// Codes whose parent command name starts with USER_CODE must be 4 to 10
						// characters long.
						if (s.Length < 4 || s.Length > 10)
						{
							throw new ArgumentException("USER_CODE: Minimum code length is 4 and maximum 10 ASCII digits");
						}
					}

					byte[] ch = ascii.GetBytes(s);
					// At most size characters are copied, with no padding. With size 4, "ab"
					// stores 2 bytes and "abcdef" stores 4.
					for (int i = 0; i < size && ch != null; i++)
					{
						if (i<ch.Length)
							this.collection[index].ByteValueList.Add(ch[i]);
						else
							return;
					}
				}
				else
				{
					// fill in empty values if size is too large
					for (idx = 0; idx < size - ((List<byte>)value).Count; idx++)
					{
						// Zero bytes are added in front when the value is short. Size 4 with [1,2]
						// gives [0,0,1,2].
						this.collection[index].ByteValueList.Add((byte)0);
						miss++;
					}
					// fill in the values
					for (; idx < size; idx++)
					{
						// A value longer than size skips the padding loop and keeps only its first
						// bytes. Size 2 with [1,2,3] gives [1,2].
						this.collection[index].ByteValueList.Add(((List<byte>)value)[idx - miss]);
					}
				}
				return;
			}
			else if (param.ParamDefinition.SizeReference != null)
			{
				// Variable-length fields keep the caller's list object itself rather than a copy
				// of its bytes.
				this.collection[index].ByteValueList = (List<byte>)value;
				return;
			}
			else
			{
				// Single-byte fields store the first byte, or 0 when the value is null or empty.
				byte newValue = 0;
				List<byte> values = (List<byte>)value;
				if (values != null && values.Count > 0)
					newValue = values[0];
				this.collection[index].ByteValueList.Clear();
				if (param.ParamDefinition.Bits > 0 && param.ParamDefinition.Bits < 8)
				{
					byte mask = Pridevex.Framework.Tools.GetMaskFromBits(param.ParamDefinition.Bits, 0);
					// For fields of 1 to 7 bits, values larger than the mask are clamped to the
					// mask.
					if (newValue > mask)
						newValue = mask;
				}
				this.collection[index].ByteValueList.Add(newValue);
			}
		}

		public override bool ShouldSerializeValue(object component)
		{
			return true;
		}

		public override string DisplayName
		{
			get
			{
				ParamValue param = this.collection[index];
				if (param.ParamValues != null)
				{
					// Any item with a non-null sub-value list also shows its count, even when that
					// count is 0.
					return param.ToString()+", Count:"+param.ParamValues.Count.ToString();
				}
				return param.ToString();
			}
		}
		public override TypeConverter Converter
		{
			get
			{
				ParamValue param = this.collection[index];
				if (param.ParamDefinition.Type == zwParamType.CHAR)
					return new StringTypeConverter(param);
				return new ByteArrayToStringTypeConverter(param);
			}
		}
		public override object GetEditor(Type editorBaseType)
		{
			object def = base.GetEditor(editorBaseType);
	
			ParamValue po = this.collection[index];
			if (po.ParamDefinition != null && po.ParamDefinition.Param1 != null)
			{
				// A group editor is offered for any definition that has sub-parameters, even if no
				// sub-value exists yet.
				return new VariantGroupEditor();
			}
			return def;
		}
	}	
}
