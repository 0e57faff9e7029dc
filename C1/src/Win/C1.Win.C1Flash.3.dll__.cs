using System;
using System.IO;
using System.Text;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Security.Cryptography;
using System.Reflection;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Threading;
using System.Resources;
using System.Windows.Forms;
using System.Windows.Forms.ComponentModel;
using System.Windows.Forms.Design;
using System.Runtime.InteropServices;

namespace C1.Win
{
	#region Base library: LicensedForm class

	internal class LicensedForm :
			System.Windows.Forms.Form
	{
		public LicensedForm()
		{
		}
	}

	#endregion
}

namespace C1.Win
{
	#region Base library: LicenseConstants class

	/// <summary>
	/// Helpful constants definitions.
	/// </summary>
	internal class LicenseConstants
	{
		internal const string EvalText = "eval";
		internal const string IntText = "int";
		internal const string VendorName = "VelteNor LLC";
		internal const string UnknownValue = "(unknown)";
		internal const string DevenvConfigFile = "devenv.exe.config";
		internal const string WebMatrixConfigFile = "webmatrix.exe.config";
		internal const string BdsConfigFile = "bds.exe.config";
		/// <summary>
		/// {0} is replaced by the value passed to string.Format.
		/// </summary>
		internal const string LicenseRegistryPath = @"Licenses\{0}";
		/// <summary>
		/// The doubled braces become literal braces around the formatted GUID, giving {GUID}.
		/// </summary>
		internal const string UninstallRegistryPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{{{0}}}";
		internal const string LicenseValidText = "islicensevalid=true";
		internal const string LicenseFullFunctionText = "islicensefullfunction=true";
		internal const string LicenseExpiredText = "islicenseexpired=false";
		internal const string UnknownProduct = "(unknown)";
		internal const string GrapeCityName = "GrapeCity inc.";
		// Studio GUIDs
		internal const string NetStudioGuid = "21B11D57-9478-420e-A2B2-4C6AAEF98E46";
		internal const string AspNetStudioGuid = "08F7D405-7096-4b5f-A288-F749B8C83E6A";
		internal const string MobileStudioGuid = "5C114645-719C-4545-891F-1DE9152952A4";
		internal const string NetProductName = ".NET";
		internal const string AspNetProductName = "ASP.NET";
		internal const string MobileProductName = "Mobile Devices";
	}

	#endregion
}

namespace C1.Win
{
	#region Base library: ProductLicenseAttribute class

	/// <summary>
	/// Custom System.Attribute for internal licensing.
	/// </summary>
	[AttributeUsageAttribute(AttributeTargets.Assembly, Inherited=false, AllowMultiple=false)]
	internal class ProductLicenseAttribute : Attribute
	{
		#region Data members

		private string		m_productCode;
		private string		m_productGUID;
		private bool		m_alwaysDesignTime = false;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ProductLicenseAttribute"/> class.
		/// </summary>
		/// <param name="productCode">product code</param>
		/// <param name="productGUID">product guid</param>
		public ProductLicenseAttribute(String productCode, String productGUID)
		{
			m_productCode = productCode;
			m_productGUID = productGUID;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ProductLicenseAttribute"/> class.
		/// </summary>
		/// <param name="productCode">product code</param>
		/// <param name="productGUID">product guid</param>
		/// <param name="alwaysDesignTime">control always requires license</param>
		public ProductLicenseAttribute(String productCode, String productGUID, Boolean alwaysDesignTime) : 
			this(productCode, productGUID)
		{
			this.m_alwaysDesignTime = alwaysDesignTime;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Getting the product code.
		/// </summary>
		internal string ProductCode
		{
			get
			{
				return this.m_productCode;
			}
		}

		/// <summary>
		/// Getting whether the control always requires a license.
		/// </summary>
		internal bool AlwaysDesignTime
		{
			get
			{
				return this.m_alwaysDesignTime;
			}
		}

		#endregion
	}

	#endregion
}

namespace C1.Win
{
	#region Base library: StudioLicenseAttribute class

	/// <summary>
	/// Custom System.Attribute for internal licensing.
	/// </summary>
	[AttributeUsageAttribute(AttributeTargets.Assembly, Inherited=false, AllowMultiple=false)]
	internal class StudioLicenseAttribute : Attribute
	{
		#region Data members
		private string[] m_studioGuids = null;
		internal bool IsNetStudio = false;
		internal bool IsAspNetStudio = false;
		internal bool IsMobileStudio = false;
		#endregion

		#region Constructor
		public StudioLicenseAttribute(string studioGUIDs)
		{
			if (studioGUIDs != null)
			{
				// Consecutive separators, such as ", ", produce empty entries, so FirstStudioGuid
				// can be an empty string.
				m_studioGuids = studioGUIDs.Split(new char[] {',',' ',';'});
				foreach(string studioGuid in m_studioGuids)
				{
					// The comparison is ordinal and case-sensitive, so a GUID in different letter
					// case does not set any flag.
					if (studioGuid.Equals(LicenseConstants.NetStudioGuid))
						this.IsNetStudio = true;
					else if (studioGuid.Equals(LicenseConstants.AspNetStudioGuid))
						this.IsAspNetStudio = true;
					else if (studioGuid.Equals(LicenseConstants.MobileStudioGuid))
						this.IsMobileStudio = true;
				}
			}
		}
		#endregion

		#region Properties
		internal string FirstStudioGuid
		{
			get
			{
				if (m_studioGuids == null)
					return null;
				return m_studioGuids[0];
			}
		}

		internal string[] StudioGuids
		{
			get
			{
				// A copy is returned so callers cannot change the stored list.
				return (string[])m_studioGuids.Clone();
			}
		}
		#endregion

		#region Helper methods
		internal static bool IsStudioGuid(string studioGuid)
		{
			// Null is never a studio GUID.
			return (studioGuid != null)
				&& (studioGuid.Equals(LicenseConstants.NetStudioGuid)
				|| studioGuid.Equals(LicenseConstants.AspNetStudioGuid)
				|| studioGuid.Equals(LicenseConstants.MobileStudioGuid));
		}

		internal bool ContainsStudioGuid()
		{
			foreach (string studioGuid in m_studioGuids)
			{
				if (IsStudioGuid(studioGuid))
					return true;
			}
			return false;
		}

		private bool Filter(string s)
		{
			// Empty entries from the split are treated like studio GUIDs.
			return ((s.Length == 0) || IsStudioGuid(s));
		}
		#endregion
	}

	#endregion
}

namespace C1.Win
{
	#region Base library: LicenseMarkerAttribute class

	/// <summary>
	/// Custom System.Attribute for internal licensing.
	/// </summary>
	[AttributeUsageAttribute(AttributeTargets.Assembly, Inherited=false, AllowMultiple=false)]
	internal class LicenseMarkerAttribute : Attribute
	{
	}

	#endregion
}

namespace C1.Win
{
	#region Base library: LicenseCheck class

	internal class LicenseCheck
	{
		/// <summary>
		/// Returns if the assembly was compiled with configuration containing the specified string.
		/// </summary>
		/// <param name="a">Assembly to check.</param>
		/// <param name="configString">String to check for.</param>
		/// <returns>True if string has found, false otherwise.</returns>
		public static bool HasConfigurationFlag(Assembly a, String configString)
		{
			bool ret = false;
			// A null assembly, or one with no or an empty configuration attribute, counts as not
			// flagged.
			if (a != null)
			{
				AssemblyConfigurationAttribute attr = null;
				attr = (AssemblyConfigurationAttribute)Attribute.GetCustomAttribute(
					a, typeof(AssemblyConfigurationAttribute) );
				if (attr != null && attr.Configuration != null && attr.Configuration.Length > 0)
				{
					CompareInfo cmp = CultureInfo.InvariantCulture.CompareInfo;
					// Ordinal substring match, so the flag is case-sensitive and may appear
					// anywhere in the configuration string.
					ret = (cmp.IndexOf(attr.Configuration, configString,
						CompareOptions.Ordinal) >=0);
				}
			}
			return ret;
		}

		/// <summary>
		/// Returns if the specified assembly allows the license check at design time.
		/// </summary>
		/// <param name="a">Assembly to check.</param>
		/// <returns>True if check is allowed, false otherwise.</returns>
		public static bool IsDesignLicenseCheckEnabled(Assembly a)
		{
			return HasConfigurationFlag(a, "C1CheckForDesignLicenseAtRuntime");
		}

		/// <summary>
		/// Returns if the two specified assemblies allows the license check at design time.
		/// </summary>
		/// <param name="a">Assembly to check.</param>
		/// <param name="b">Assembly to check.</param>
		/// <returns>True if check is allowed, false otherwise.</returns>
		public static bool IsDesignLicenseCheckEnabledForEither(Assembly a, Assembly b)
		{
			return IsDesignLicenseCheckEnabled(a) || IsDesignLicenseCheckEnabled(b);
		}

		/// <summary>
		/// Returns if the specified assemblies allow the license check at design time.
		/// </summary>
		/// <param name="a">First assembly to check.</param>
		/// <param name="oContext">LicenseContext or CandidateLicenseContext to check.</param>
		/// <returns>True if check is allowed, false otherwise.</returns>
		public static bool IsDesignLicenseCheckEnabledForCaller(Assembly a, object oContext)
		{
			// Check provided assembly
			if (IsDesignLicenseCheckEnabled(a))
				return true;
			// Check candidate assembly
			if (oContext is Candidate)
				a = ((Candidate)oContext).GetCallingAssembly();
			return LicenseCheck.IsDesignLicenseCheckEnabled(a);
		}

		/// <summary>
		/// (deep) Returns if any loaded assembly allows the license check at design time.
		/// </summary>
		/// <returns>True if check is allowed, false otherwise.</returns>
		public static bool IsDeepDesignLicenseCheckEnabled()
		{
			Assembly[] assemblies;
			// Scans every assembly loaded in the current application domain, so the result can
			// change as more assemblies load.
			assemblies = Thread.GetDomain().GetAssemblies();
			foreach (Assembly a in assemblies)
				if (HasConfigurationFlag(a, "C1DeepCheckForDesignLicenseAtRuntime"))
					return true;
			return false;
		}
	}

	#endregion
}

namespace C1.Win
{
	#region Base library: PackageLicenseAttribute class

	/// <summary>
	/// Custom System.Attribute for internal licensing.
	/// </summary>
	[AttributeUsageAttribute(AttributeTargets.Assembly, Inherited=false, AllowMultiple=false)]
	internal class PackageLicenseAttribute : Attribute
	{
		#region Data members
		private ushort	m_vendorCode;
		private ushort	m_packageCode;
		private string	m_password;
		private string	m_guid;
		#endregion

		#region Constructors
		private void PackageInfo(ushort vendorCode, ushort packageCode,
			string password, string guid)
		{
			m_vendorCode = vendorCode;
			m_packageCode = packageCode;
			m_password = password;
			m_guid = guid;
		}

		private void PackageInfo(int vendorCode, int packageCode,
			string password, string guid)
		{
			// Convert.ToUInt16 throws OverflowException for values outside 0 to 65535.
			this.PackageInfo(Convert.ToUInt16(vendorCode), Convert.ToUInt16(packageCode),
				password, guid);
		}

		public PackageLicenseAttribute(ushort vendorCode, ushort packageCode, 
			string password, string guid)
		{
			this.PackageInfo(vendorCode, packageCode, password, guid);
		}

		public PackageLicenseAttribute(int vendorCode, int packageCode, 
			string password, string guid)
		{
			this.PackageInfo(vendorCode, packageCode, password, guid);
		}
		#endregion

		#region Properties
		internal ushort VendorCode
		{
			get
			{
				return m_vendorCode;
			}
		}

		internal ushort PackageCode
		{
			get
			{
				return m_packageCode;
			}
		}

		internal string Password
		{
			get
			{
				return m_password;
			}
		}

		internal string Guid
		{
			get
			{
				return m_guid;
			}
		}
		#endregion
	}

	#endregion
}

namespace C1.Win
{
	#region Base library: ProtectedLicense class

	/// <summary>
	/// Custom System.ComponentModel.License for internal licensing.
	/// </summary>
	internal class ProtectedLicense : System.ComponentModel.License
	{
		#region Data members
		private string m_licenseKey;
		private int m_year;
		private int m_quarter;
		private bool m_isTrialLicense = false;
		private string  m_password = null;
		#endregion

		#region Public properties and methods
		internal ProtectedLicense(string licenseKey)
		{
			this.m_licenseKey = licenseKey;
		}

		/// <summary>
		/// Only this constructor marks the license as dated, which sets HasDate and gives Year and
		/// Quarter their meaning.
		/// </summary>
		internal ProtectedLicense(string licenseKey, int year, int quarter)
		{
			this.m_licenseKey = licenseKey;
			this.m_year = year;
			this.m_quarter = quarter;
			this.m_isTrialLicense = true;
		}

		public override void Dispose()
		{
		}

		public override string LicenseKey
		{
			get
			{
				return this.m_licenseKey;
			}
		}

		public bool HasDate
		{
			get
			{
				return this.m_isTrialLicense;
			}
		}

		public int Year
		{
			get
			{
				return this.m_year;
			}
		}

		public int Quarter
		{
			get
			{
				return this.m_quarter;
			}
		}
		#endregion

		#region Encryption and ciphering methods and properties
		internal ProtectedLicense(string licenseKey, string password)
		{
			this.m_licenseKey = licenseKey;
			this.m_password = password;
		}

		private bool isValidCiphering(string key)
		{
			return ((this.m_password != null) && (this.m_password.Length > 0) && 
				(key != null) && (key.Length > 0));
		}


		public string EncryptedKey
		{
			get
			{
				// With no password or an empty key the value passes through unchanged, in both
				// directions.
				if (!this.isValidCiphering(this.m_licenseKey))
					return this.m_licenseKey;
				return this.encrypt(this.m_licenseKey, this.m_password);
			}
			set
			{
				// The setter stores plaintext: a ciphered value is decrypted with m_password
				// before it is kept.
				this.m_licenseKey = (this.isValidCiphering(value) ?
					this.decrypt(value, this.m_password) :
					value);
			}
		}

		private string encrypt(string plainText, string password)
		{
			// Encode the string into an array of bytes.
			Byte[] plainBytes = System.Text.Encoding.Unicode.GetBytes(plainText);

			// Initialize rgbKey and rgbIV.
			PasswordDeriveBytes pdb = new PasswordDeriveBytes(password,
				new byte[] {0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
							   0x00, 0x00, 0x00, 0x00});
			// The key must be drawn before the IV. Each GetBytes call continues the same derived
			// stream, so decrypt has to request the same sizes in the same order to get the same
			// key and IV.
			byte[] rgbKey = pdb.GetBytes(32);
			byte[] rgbIV = pdb.GetBytes(16);

			// Encrypt the array.
			Byte[] cipherBytes = this.encryptBytes(plainBytes, rgbKey, rgbIV);

			// Convert to and return a base64-encoded string
			return Convert.ToBase64String(cipherBytes);
		}

		private string decrypt(string cipherText, string password)
		{
			try
			{
				// Convert the string into an array of bytes.
				byte[] cipherBytes = Convert.FromBase64String(cipherText);

				// Initialize rgbKey and rgbIV.
				PasswordDeriveBytes pdb = new PasswordDeriveBytes(password,
					new byte[] {0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
								   0x00, 0x00, 0x00, 0x00});
				// Same order and sizes as in encrypt; changing either side alone breaks
				// round-tripping.
				byte[] rgbKey = pdb.GetBytes(32);
				byte[] rgbIV = pdb.GetBytes(16);

				// Decrypt the array.
				byte[] plainBytes = this.decryptBytes(cipherBytes, rgbKey, rgbIV);

				// Convert to and return a Unicode string
				return System.Text.Encoding.Unicode.GetString(plainBytes);
			}
			catch
			{
				// Any failure, such as bad Base64 or a wrong password that breaks the padding,
				// yields an empty string instead of an exception.
				return string.Empty;
			}
		}

		private byte[] encryptBytes(byte[] plainBytes, byte[] rgbKey, byte[] rgbIV)
		{
			// Create an Rijndael symmetric key.
			MemoryStream ms = new MemoryStream();

			Rijndael rijndael = Rijndael.Create();
			rijndael.Key = rgbKey;
			rijndael.IV = rgbIV;

			// Create an encryptor.
			CryptoStream cs = new CryptoStream(
				ms,
				rijndael.CreateEncryptor(),
				CryptoStreamMode.Write);

			// Encrypt the data.
			cs.Write(plainBytes, 0, plainBytes.Length);
			// Closing the CryptoStream writes the final padded block, so it must come before
			// ms.ToArray() or the output is truncated.
			cs.Close();

			// Get encrypted array of bytes.
			Byte[] cipherBytes = ms.ToArray();

			return cipherBytes; // return encrypted array of bytes
		}

		private byte[] decryptBytes(byte[] cipherBytes, byte[] rgbKey, byte[] rgbIV)
		{
			// Create an Rijndael symmetric key.
			MemoryStream ms = new MemoryStream();
			Rijndael rijndael = Rijndael.Create();
			rijndael.Key = rgbKey;
			rijndael.IV = rgbIV;

			// Create a decryptor.
			CryptoStream cs = new CryptoStream(
				ms,
				rijndael.CreateDecryptor(),
				CryptoStreamMode.Write);

			// Decrypt the data.
			cs.Write(cipherBytes, 0, cipherBytes.Length);
			// Closing flushes the final block and removes the padding; a wrong key usually throws
			// here.
			cs.Close();

			// Get decrypted array of bytes
			byte[] plainBytes = ms.ToArray();

			return plainBytes;	// return decrypted array of bytes
		}
		#endregion
	}

	#endregion
}

namespace C1.Win
{
	#region Base library: ValidationResult class

	/// <summary>
	/// Result of a license validation.
	/// </summary>
	internal sealed class ValidationResult
	{
		public Format License = null;
		public bool IsExpired = false;
		public bool IsValid;
		public string LicenseKey = null;
		public string Details = null;
		public int Year = 0;
		public int Quarter = 0;
		public bool IsFullFunction = false;
		public bool IsDesignTime = false;
	}

	#endregion
}

namespace C1.Win
{
	#region Base library: EventLogWriter class

	/// <summary>
	/// Event log writer class
	/// </summary>
	internal class EventLogWriter
	{
		private const string LogName = "VelteNor";

		public static bool WriteError(string sourceKeyName, string message)
		{
			return WriteEventLog(sourceKeyName, message, EventLogEntryType.Error, false);
		}

		public static bool WriteInformation(string sourceKeyName, string message)
		{
			return WriteEventLog(sourceKeyName, message, EventLogEntryType.Information, false);
		}

		public static bool WriteWarning(string sourceKeyName, string message)
		{
			return WriteEventLog(sourceKeyName, message, EventLogEntryType.Warning, false);
		}

		public static bool WriteEntry(
			string sourceKeyName,
			string message,
			EventLogEntryType entryType)
		{
			return WriteEventLog(sourceKeyName, message, entryType, false);
		}

		public static bool WriteEventLog(
			string sourceKeyName,
			string message,
			EventLogEntryType entryType,
			bool uninstall)
		{
			// return value
			bool ret = true;

			try
			{
				// Writes only when both the log and the source already exist; nothing is created.
				// When either is missing, nothing is written and the method still returns true.
				if ( 
					EventLog.Exists( LogName) &&
					EventLog.SourceExists( sourceKeyName ))
				{
					EventLog eLog = new System.Diagnostics.EventLog(
						LogName, ".", sourceKeyName);

					string fullName = GetCallingAssemblyFullName();

					// Write an entry to the event log.
					try
					{
						// The assembly name and codebase are prefixed to every message.
						eLog.WriteEntry(fullName + message, entryType);
					}
					catch
					{
						ret = false;
					}

					try
					{
						// Failures while disposing are ignored so they cannot change the result.
						eLog.Dispose();
					}
					catch
					{
					}
				}
			}
			catch
			{
				ret = false;
			}

			return ret;
		}

		private static string GetCallingAssemblyFullName()
		{
			Assembly a = Assembly.GetExecutingAssembly();

			string assemblyName = a.FullName;
			int indx = assemblyName.IndexOf(',', assemblyName.IndexOf(',')+1);

			string shortAssemblyName = assemblyName.Substring(0, indx);
			return shortAssemblyName + "\r\n" + "Codebase: " + a.CodeBase + "\r\n";
		}
	}

	#endregion
}

namespace C1.Win
{
	#region Base library: ProviderInfo class

	/// <summary>
	/// Custom LicenseProvider for internal licensing.
	/// </summary>
	internal class ProviderInfo : LicenseProvider
	{
		#region Public properties and methods
		public override License GetLicense(  LicenseContext context,
			Type type, Object instance, bool allowExceptions)
		{
			// The context argument is not passed on; LicenseManager.CurrentContext is used
			// instead.
			return C1.Win.Util.GetLicenseInternal
				(
				Assembly.GetExecutingAssembly(),
				LicenseManager.CurrentContext,
				type,
				instance,
				null
				);
				
		}

		internal static bool IsLicenseTrial(string licenseKey)
		{
			return C1.Win.Util.IsLicenseTrial(licenseKey);
		}

		internal static ValidationResult Validate(Type type, Object instance)
		{
			return C1.Win.Util.Validate(type, instance, null);
		}

		internal static ValidationResult Validate(Type type, Object instance,
			string internalLicenseString)
		{
			return C1.Win.Util.Validate(type, instance, internalLicenseString);
		}

		internal static void ShowAboutBox(object instance)
		{
			C1.Win.Util.ShowAboutBox(instance);
		}

		internal static string ChangeString(string s, Control c)
		{
			// A null string or control yields an empty string rather than an exception.
			if (s == null || c == null)
				return "";

			long bits = 0;

			// Packs height, Y, width and X as base-256 digits, with height most significant. For
			// example, height 1, Y 2, width 3 and X 4 give 0x01020304.
			bits = c.Size.Height;
			bits = bits*256+c.Location.Y;
			bits = bits*256+c.Size.Width;
			bits = bits*256+c.Location.X;

			byte[] vals = (byte[])System.Array.CreateInstance(typeof(byte), 8);

			int i;
			// Takes the low 8 nibbles, least significant first, so only the low 32 bits of bits
			// matter. 0x01020304 yields the mask 4,0,3,0,2,0,1,0.
			for (i = 0; i < 8; i++)
			{
				vals[i] = (byte)(bits&15);
				bits /= 16;
			}

			byte[] bytes = (byte[])System.Array.CreateInstance(typeof(byte), s.Length*2);

			int j = 0;
			for (i =0; i < s.Length; i++)
			{
				// Each character contributes its low byte and then its high byte, and both are
				// XORed with the nibble at the running byte index mod 8. So the output has 2 bytes
				// per character, and Base64 turns n characters into 4*ceil(2n/3) characters.
				bytes[j] = (byte)((int)((byte)s[i])^vals[j%8]);
				j++;
				bytes[j] = (byte)((int)((byte)(s[i]>>8))^vals[j%8]);
				j++;
			}
			return System.Convert.ToBase64String(bytes);
		}

		#endregion
	}

	#endregion
}
