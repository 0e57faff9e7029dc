/*
 * Holds the QR code options (model, error level, version, mask pattern, and a connection flag with
 * its number) and converts them to and from a comma-separated text form such as
 * "Model=1,Err=H,Ver=5,Con=2". ToString writes only the entries that differ from the defaults, and
 * the string constructor reads the same entries back, so Equals compares two option sets by that
 * text. The property setters check ranges and keep Model, Version and Connection consistent before
 * calling NotifyChangeValue. The serialization constructor, the string constructor and
 * QRCodeConvert.CreateInstance instead assign the fields directly. QRCodeConvert lets designers
 * build an instance from a string or from edited sub-property values.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;

namespace GrapeCity.BarCode.Options
{
	/// <summary>
	/// R[hp̒`NX
	/// </summary>
	[Serializable()]
	[TypeConverter(typeof(QRCode.QRCodeConvert))]
    public class QRCode : ValueType.ValueBase, IBarCodeOptions, ISerializable
	{
        /// <summary>
        /// ftHg̐ݒ
        /// </summary>
        internal const string	Default   = "";
     
		#region o[siԂɗpsj
		/// <summary>
		/// Empty explicit implementation that only satisfies IBarCodeOptions; calling it has no
		/// effect.
		/// </summary>
		void IBarCodeOptions.Dummy()
		{
		}
		#endregion

		#region VA
		/// <summary>
		/// VA
		/// </summary>
		/// <param name="info">VA</param>
		/// <param name="context">VĂяoAhX</param>
		protected QRCode(SerializationInfo info, StreamingContext context)
		{
            // Reads back the six values under the same keys GetObjectData writes; a missing or
            // renamed key makes GetValue throw, so both sides must change together. No range
            // checks or Model/Version coupling apply here.
            m_Model = (EnumModel)info.GetValue("Model", typeof(EnumModel));
            m_ErrorLevel = (EnumErrorLevel)info.GetValue("ErrorLevel", typeof(EnumErrorLevel));
            m_Version = (int)info.GetValue("Version", typeof(int));
            m_Mask = (EnumMask)info.GetValue("Mask", typeof(EnumMask));
            m_Connection = (bool)info.GetValue("Connection", typeof(bool));
            m_ConnectionNo = (int)info.GetValue("ConnectionNo", typeof(int));
            	
		}

        /// <summary>
        /// VA
        /// </summary>
        /// <param name="info">VÎۂƂȂ̂K ṽVA</param>
        /// <param name="context">VẪReLXg</param>
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Model",this.m_Model);
			info.AddValue("ErrorLevel",this.m_ErrorLevel);
			info.AddValue("Version",this.m_Version);
			info.AddValue("Mask",this.m_Mask);
			info.AddValue("Connection",this.m_Connection);
			info.AddValue("ConnectionNo",this.m_ConnectionNo);
		}
		#endregion

		#region RXgN^
		/// <summary>
		/// fBtHglgQRXgN^
		/// </summary>
		public QRCode()
		{
			// These are the values ToString leaves out and the DefaultValue attributes name; a
			// version of -1 means none is set and passes the Version setter without a range check.
			this.m_Model			= EnumModel.Model2;
			this.m_ErrorLevel		= EnumErrorLevel.L;
			this.m_Version			= -1;
			this.m_Mask				= EnumMask.Auto;
			this.m_Connection		= false;
			this.m_ConnectionNo		= 0;
		}

		/// <summary>
		/// RXgN^
		/// </summary>
		/// <param name="str">\ƂȂ镶</param>
		public QRCode(string str)
		{
			this.m_Model			= EnumModel.Model2;
			this.m_ErrorLevel		= EnumErrorLevel.L;
			this.m_Version			= -1;
			this.m_Mask				= EnumMask.Auto;
			this.m_Connection		= false;
			this.m_ConnectionNo		= 0;

			// Each token is matched by a case-insensitive prefix, and later tokens overwrite
			// earlier ones. Tokens that match nothing, or hold only the prefix, are ignored, so an
			// empty string keeps every default. A null str throws on Split, a non-numeric number
			// throws from int.Parse, and values are stored without the setters' range checks.
			foreach(string a in str.Split(','))
			{
				if(a.Length > 6 && a.Substring(0,6).ToLower(CultureInfo.CurrentCulture) == "model=")
				{
					// The number is cast straight to EnumModel, e.g. "Model=1" gives Model1, the
					// form ToString writes.
					this.m_Model = (EnumModel)int.Parse(a.Substring(6),CultureInfo.CurrentCulture);
				}
				else if(a.Length > 4 && a.Substring(0,4).ToLower(CultureInfo.CurrentCulture) == "err=")
				{
					// The text after "Err=" is the enum name, e.g. "Err=H", as ToString writes it.
					this.m_ErrorLevel = (EnumErrorLevel)TypeDescriptor.GetConverter(typeof(EnumErrorLevel)).ConvertFrom(null,CultureInfo.CurrentCulture,a.Substring(4));
				}
				else if(a.Length > 4 && a.Substring(0,4).ToLower(CultureInfo.CurrentCulture) == "ver=")
				{
					this.m_Version = int.Parse(a.Substring(4),CultureInfo.CurrentCulture);
				}
				else if(a.Length > 4 && a.Substring(0,4).ToLower(CultureInfo.CurrentCulture) == "mask")
				{
					// The whole token goes to the converter, since ToString writes the mask as a
					// bare name such as "Mask011" with no key.
					this.m_Mask = (EnumMask)TypeDescriptor.GetConverter(typeof(EnumMask)).ConvertFrom(null,CultureInfo.CurrentCulture,a);
				}
				else if(a.Length > 4 && a.Substring(0,4).ToLower(CultureInfo.CurrentCulture) == "con=")
				{
					// Turns the connection on and sets its number in one step; unlike the
					// Connection setter, an unset version stays -1 here.
					this.m_Connection = true;
					this.m_ConnectionNo = int.Parse(a.Substring(4),CultureInfo.CurrentCulture);
				}
			}
		}
        #endregion

        #region Equals
        /// <summary>
        /// QRCodiɏd\̂Ɩ this.ToString().Equals(object.ToString())Ɠł
        /// </summary>
        /// <param name="obj">rΏ</param>
        public override bool Equals(object obj)
        {
            // Equal when the text forms match, so any object whose ToString gives the same text,
            // such as the string "Ver=3", also counts as equal.
            return obj != null && obj.ToString() == this.ToString();
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion
            
        #region Stringɕϊ
        /// <summary>
        /// Stringɕϊ
        /// </summary>
		/// <returns>R[h</returns>
		public override string ToString()
		{
			// Each non-default value is appended with a leading comma and the first comma is cut
			// off at the end: Model1, level H, version 5 and connection number 2 build
			// ",Model=1,Err=H,Ver=5,Con=2" and return "Model=1,Err=H,Ver=5,Con=2"; all defaults
			// return an empty string.
			string	ret = "";

			if(this.m_Model != EnumModel.Model2)
			{
				ret += ",Model=" + (int)this.m_Model;
			}
			if(this.m_ErrorLevel != EnumErrorLevel.L)
			{
				ret += ",Err=" + this.m_ErrorLevel.ToString();
			}
			if(this.m_Version != -1)
			{
				ret += ",Ver=" + this.m_Version;
			}
			if(this.m_Mask != EnumMask.Auto)
			{
				ret += "," + this.m_Mask.ToString();
			}
			if(this.m_Connection)
			{
				// The number is written only while Connection is true, so connection on with
				// number 0 gives "Con=0" and any number with it off gives nothing.
				ret += ",Con=" + this.m_ConnectionNo;
			}
			if(ret.Length == 0)
			{
				return "";
			}
			return ret.Substring(1);
		}
		#endregion

        #region prop
        #region ErrorLevel
        /// <summary>
		/// ErrorLevelvpeB
		/// </summary>
		[NotifyParentProperty(true),DefaultValue(EnumErrorLevel.L)]
		[ResDescription("QRCode.ErrorLevel")]
		public EnumErrorLevel ErrorLevel
		{
			get
			{
				return m_ErrorLevel;
			}
			set
			{
				this.m_ErrorLevel = value;
                NotifyChangeValue();
			}
		}
		#endregion

		#region Model
		/// <summary>
		/// Modelvpeb
		/// </summary>
		[NotifyParentProperty(true),DefaultValue(EnumModel.Model2)]
		[ResDescription("QRCode.Model")]
        public EnumModel Model
		{
			get
			{
				return this.m_Model;
			}
			set
			{
				this.m_Model = value;
				// Turning to Model 1 caps a version above 14, the Model 1 maximum.
				if(this.m_Model == EnumModel.Model1 && this.m_Version>14)
				{
					this.m_Version = 14;
				}
                NotifyChangeValue();
			}
		}
		#endregion

		#region Version
		/// <summary>
		/// Versionvpeb
		/// </summary>
		[NotifyParentProperty(true),DefaultValue(-1),TypeConverter(typeof(ValueType.NumberConverterAuto))]
		[ResDescription("QRCode.Version")]
		public int Version
		{
			get
			{
				return this.m_Version;
			}
			set
			{
				// The range depends on the current model (1 to 14 for Model1, 1 to 40 for Model2),
				// so set Model first: Version 20 throws under Model1 but is accepted under Model2
				// and later capped to 14 if Model becomes Model1.
				if(value != -1)
				{
					if(this.m_Model == EnumModel.Model1)
					{
						if(value < 1 || value >14)
						{
							throw new BarCodeException(BarCodeException.EnumErrorCode.ParameterError,"1～14の値を指定して下さい");
						}
					}
					else if(this.m_Model == EnumModel.Model2)
					{
						if(value < 1 || value >40)
						{
							throw new BarCodeException(BarCodeException.EnumErrorCode.ParameterError,"1～40の値を指定して下さい");
						}
					}
				}
				else
				{
					// While connected, -1 is ignored with no error and no notification, keeping
					// the explicit version the Connection setter forces.
					if(m_Connection)
					{
						return;
					}
				}
				this.m_Version = value;
                NotifyChangeValue();
			}
		}
		#endregion

		#region Mask
		/// <summary>
		/// Maskvpeb
		/// </summary>
		[NotifyParentProperty(true),DefaultValue(EnumMask.Auto)]
		[ResDescription("QRCode.Mask")]
		public EnumMask Mask
		{
			get
			{
				return this.m_Mask;
			}
			set
			{
				this.m_Mask = value;
                NotifyChangeValue();
			}
		}
		#endregion

		#region Connection
		/// <summary>
		/// Connectionvpeb
		/// </summary>
		[NotifyParentProperty(true),DefaultValue(false),ResDescription("QRCode.Connection")]
		public bool Connection
		{
			get
			{
				return this.m_Connection;
			}
			set
			{
				this.m_Connection = value;
                // Turning the connection on with no version set forces version 1; turning it off
                // leaves the version as it is.
                if (m_Connection && m_Version == -1)
				{
					this.m_Version = 1;
				}
                NotifyChangeValue();
			}
		}
		#endregion

		#region ConnectionNo
		/// <summary>
		/// ConnectionNovpeb
		/// </summary>
		[NotifyParentProperty(true),DefaultValue(0),ResDescription("QRCode.ConnectionNo")]
		public int ConnectionNo
		{
			get
			{
				return this.m_ConnectionNo;
			}
			set
			{
				// Only 0 through 15 are accepted, and setting the number leaves Connection
				// unchanged.
				if(value < 0 || value >15)
				{
					throw new BarCodeException(BarCodeException.EnumErrorCode.ParameterError,"0～15の値を指定して下さい");
				}
				this.m_ConnectionNo = value;
                NotifyChangeValue();
			}
		}
        #endregion

        #region o[
        /// <summary>
        /// These six fields are the whole state; the serialization pair, the string constructor,
        /// ToString and CreateInstance each handle all six, so a new field must be added to every
        /// one of them.
        /// </summary>
        private EnumErrorLevel		m_ErrorLevel;
		private EnumModel			m_Model;
		private int					m_Version;
		private EnumMask			m_Mask;
		private bool				m_Connection;
        private int					m_ConnectionNo;
        #endregion
        #endregion

        #region ]p
		public class QRCodeConvert : ValueType.TypeConverterBase
		{
			#region ϊ
			/// <param name="context">vĂяo̗񋓌^̒I(null\)</param>
			/// <param name="culture">\CultureInfo̒I(null\)</param>
			/// <param name="value">Ώ̌^A܂͕ϊ̒l</param>
			public override object ConvertFrom(ITypeDescriptorContext context , CultureInfo culture , object value)
			{
				if(value is string)
				{
					// Strings go through the parsing constructor; other source types fall to the
					// base converter.
					return new QRCode(value.ToString());
				}
				return base.ConvertFrom(context, culture, value);
			}

			/// <param name="context">vĂяo̗񋓌^̒I(null\)</param>
			/// <param name="value">vey[^\vN^Ώ̃IuWFNg</param>
			/// <param name="attributes">Ώ̃IuWFNg̑Ώۂ̑̔zB̑gɎgp܂B</param>
			/// <returns>PropertyDescriptorCollection Ԃ܂B</returns>
			public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
			{
				PropertyDescriptorCollection col = TypeDescriptor.GetProperties(value);
                // Sorting by this name list shows the sub-properties in this fixed order rather
                // than alphabetically.
                return col.Sort(new string[]{"Model","ErrorLevel","Version","Mask","Connection","ConnectionNo"});
			}

            /// <summary>
            /// CreateInstance\bhT|[g邽 true Ԃ܂Bɂ CreateInstance \b֏̒lēnNXCX^XȂ܂B
            /// </summary>
            /// <param name="context">vĂяo̗񋓌^̒I(null\)</param>
            /// <returns>CreateInstance\bhT|[gꍇ\ true AȊOꍇ false</returns>
			public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
			{
				// Returning true lets the designer rebuild the object through CreateInstance
				// whenever a sub-property value changes.
				return true;
			}

            /// <summary>
            /// w肵vfg܂BIuWFNg̒l̕ύXȂꍇɃt\bhĂяo܂B
            /// </summary>
            /// <param name="context">vĂяo̗񋓌^̒I(null\)</param>
            /// <param name="propertyValues">EvpeBɊւ閼OƒlAɂȂ IDictionary</param>
            /// <returns>ɍ쐬̌^∂IuWFNg</returns>
			public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
			{
				// Fields are set straight from the dictionary, skipping the setters' range checks,
				// the Model/Version cap and NotifyChangeValue; each of the six names must map to a
				// value of the right type or the cast fails.
				QRCode p = new QRCode();
				p.m_Model			= (EnumModel)propertyValues["Model"];
				p.m_ErrorLevel		= (EnumErrorLevel)propertyValues["ErrorLevel"];
        		p.m_Version			= (int)propertyValues["Version"];
				p.m_Mask			= (EnumMask)propertyValues["Mask"];
				p.m_Connection		= (bool)propertyValues["Connection"];
				p.m_ConnectionNo	= (int)propertyValues["ConnectionNo"];
				return p;
			}
			#endregion
		}
        #endregion

        #region Enum
        /// <summary>
		/// G^錾B
		/// </summary>
		public enum EnumErrorLevel : int
		{
			/// <summary>
			/// 7AĂmF₷
			/// </summary>
			L=1,

			/// <summary>
			///15AĂmmۂ
			/// </summary>
			M=0,

			/// <summary>
			///25Aȉ
			/// </summary>
			Q=3,
			
			/// <summary>
			///30Aɋ}ɉ
			/// </summary>
			H=2,
		}

		/// <summary>
		/// ToString writes (int)Model and the string constructor casts the number back, so these
		/// numbers are the stored text, e.g. "Model=1".
		/// </summary>
		public enum EnumModel : int
		{
			/// <summary>
			/// '^B
			/// </summary>
			Model1=1,
			
			/// <summary>
			/// '^B
			/// </summary>
			Model2=2,
		}

		/// <summary>
		/// XN^[p^[api݂}XNjB
		/// </summary>
		public enum EnumMask : int
		{
			/// <summary>
			/// RoCglɍœKȎɐݒ
			/// </summary>
			Auto = -1,
			
			/// <summary>
			/// `F(x+y)%2==0
			/// </summary>
			Mask000 = 0,
			
			/// <summary>
			/// `F(y)%2==0
			/// </summary>
			Mask001 = 1,
			
			/// <summary>
			/// `F(x)%3==0
			/// </summary>
			Mask010 = 2,
			
			/// <summary>
			/// `F(x+y)%3==0
			/// </summary>
			Mask011 = 3,
			
			/// <summary>
			/// `F(y/2 +x/3)%2==0
			/// </summary>
			Mask100 = 4,
			
			/// <summary>
			/// `F(x*y)%2+ (x*y)%3==0
			/// </summary>
			Mask101 = 5,
			
			/// <summary>
			/// `F((x*y)%2+ (x*y)%3)%2==0
			/// </summary>
			Mask110 = 6,
			
			/// <summary>
			/// `F((x+y)%2+ (x*y)%3)%2==0
			/// </summary>
			Mask111 = 7,
		}
		#endregion
	}
}
