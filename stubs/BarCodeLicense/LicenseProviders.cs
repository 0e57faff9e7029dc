// Stand-in for the licence server behind the barcode library (GrapeCityBarCode):
// the licence providers garretra.saLicenseProvider and syrarexLicense.syrarexBarCodeLicenseProvider,
// which asked the activation service for the licence info. This stand-in always refuses:
// it grants no licence, so LicenseManager.Validate raises a LicenseException and the
// library draws its evaluation band.
using System;
using System.ComponentModel;

namespace garretra
{
	public class saLicenseProvider : LicenseProvider
	{
		/// <summary>
		/// Never grants a licence.
		/// </summary>
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			return null;
		}
	}
}

namespace syrarexLicense
{
	/// <summary>
	/// The barcode library's provider; refuses like its base.
	/// </summary>
	public class syrarexBarCodeLicenseProvider : garretra.saLicenseProvider
	{
	}
}
