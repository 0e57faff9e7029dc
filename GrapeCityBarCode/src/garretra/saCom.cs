/*
 * Wraps a native activation library through P/Invoke and adds a License subclass for the result.
 * The private externs cover server activation and deactivation, local license checks and key
 * helpers. The public static wrappers size StringBuilder output buffers from the length constants,
 * cast enums and return codes, and turn a failed call into an empty output string. MD5Hash,
 * Encrypt, Decrypt and IsProductKeyValid are exposed directly. saLicense reads its flags once, in
 * the constructor, from text markers in the license information string.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.ComponentModel;
using System.Globalization;

namespace garretra
{
	public class sac
	{
		/// <summary>
		/// Each value is a single bit, passed to the native calls as a uint; CONNECTION_DEFAULT is
		/// 0.
		/// </summary>
		public enum ConnectionFlag : uint
		{
			CONNECTION_DEFAULT = 0x00000000,
			CONNECTION_INTERACTION = 0x00000001,
			CONNECTION_AUTOHANGUP = 0x00000002,
			CONNECTION_MANUALLY = 0x00000004,
		}

		/// <summary>
		/// One enum holds errors, success statuses and license bits, and some names share a value.
		/// LICENSE_INVALID and ERROR_START are both 0x80000000, and the activate and deactivate
		/// codes 0x89000002 to 0x89000004 repeat, so a numeric code alone doesn't tell them apart.
		/// </summary>
		public enum ReturnCode : uint
		{
			 // 自社処理エラー
			ERROR_PARAMETER = 0x80000001,
			ERROR_MEMORY_NOTENOUGH = 0x80000002,
			ERROR_INTERNET_CONNECTION = 0x80000003,
			ERROR_INTERNET_OPEN = 0x80000004,
			ERROR_INTERNET_OFFLINE = 0x80000005,
			ERROR_INTERNET_OPENURL = 0x80000006,
			ERROR_INTERNET_READFILE = 0x80000007,
			ERROR_SERVER_APPLICATION = 0x8000000A,
			ERROR_SERVER_APPLICATION_CMD = 0x8000000B,
			// サーバー処理エラー
			ERROR_SERVER_UNEXPECTED = 0x88000000,
			ERROR_SERVER_INVALID_VPID = 0x88000001,
			ERROR_SERVER_INVALID_PRODUCTKEY = 0x88000002,
			ERROR_SERVER_NOMATCHED_VPID = 0x88000003,
			ERROR_SERVER_INVALID_AUTHNUM = 0x88000004,
			ERROR_SERVER_ERROR_GETLICINFO = 0x88000005,
			ERROR_SERVER_ERROR_GETLICKEY = 0x88000006,
			ERROR_SERVER_SPACTIVATE_PARAM = 0x89000002,
			ERROR_SERVER_SPACTIVATE_DENY = 0x89000003,
			ERROR_SERVER_SPACTIVATE_LICUSED = 0x89000004,
			ERROR_SERVER_SPDEACTIVATE_PARAM = 0x89000002,
			ERROR_SERVER_SPDEACTIVATE_DENY = 0x89000003,
			ERROR_SERVER_SPDEACTIVATE_MID = 0x89000004,
			// アクティベーションステータス
			OK_ACTIVATED_OR_DEACTIVATED = 0x00000001,
			OK_ALREADY_ACTIVATED_OR_DEACTIVATED = 0x00000002,
			// ライセンス情報
			LICENSE_INVALID = 0x80000000,
			LICENSE_FULLFUNCTION = 0x00008000,
			LICENSE_EXPIRED = 0x00004000,
			// 共通エラー定数
			ERROR_START = 0x80000000,
		}

		/// <summary>
		/// Each length is a size minus one; the wrappers add the one back when allocating, giving a
		/// license key buffer of capacity 29.
		/// </summary>
		const short m_nLenProductKey             = ( 25 - 1);
		const short m_nLenAuthenticationNumber   = ( 25 - 1);
		const short m_nLenLicenseKey             = ( 29 - 1);
		const short m_nLenDeactivationRequestKey = ( 45 - 1);

		// サーバ通信用のDLL API
		[DllImport("sac.dll", CharSet=CharSet.Ansi)]
		private static extern UInt32 Activate(
			UInt16 wVendorCode, 
			UInt16 wPackageCode, 
			string strProductKey, 
			string strAuthenticationNumber, 
			UInt32 dwSize, 
			StringBuilder strLicenseKey, 
			string strURLPath, 
			UInt32 dwConnectionFlag, 
			string strConnectionParam,
			string strPackagePassword);

		[DllImport("sac.dll", CharSet=CharSet.Ansi)]
		private static extern UInt32 Deactivate(
			UInt16 wVendorCode, 
			UInt16 wPackageCode, 
			string strProductKey, 
			string strAuthenticationNumber, 
			string strDeactivationKey, 
			string strURLPath, 
			UInt32 dwConnectionFlag, 
			string strConnectionParam);

		// ローカル検証用DLL API
		[DllImport("sac.dll", CharSet=CharSet.Ansi)]
		private static extern UInt32 CheckLicense(
			Int16 wVendorCode, 
			Int16 wPackageCode, 
			string strProductKey, 
			string strAuthenticationNumber, 
			string strLicenseKey, 
			UInt16[] pwCookies);

		// ユーティリティDLL API
		[DllImport("sac.dll", CharSet=CharSet.Ansi)]
		private static extern bool GetAuthenticationNumber(
			UInt32 dwSize, 
			StringBuilder strAuthenticationNumber);

		[DllImport("sac.dll", CharSet=CharSet.Ansi)]
		private static extern bool GetDeactivationRequestKey(
			UInt16 wVendorCode, 
			UInt16 wPackageCode, 
			string strProductKey, 
			UInt32 dwSize, 
			StringBuilder strDeactivationRequestKey,
			string strPackagePassword);

		[DllImport("sac.dll", CharSet=CharSet.Ansi)]
		public static extern bool MD5Hash(
			byte[] lpbyte,
			UInt32 dwSize,
			byte[] lpHash);

		/// <summary>
		/// pdwSize is passed by reference, so its value after the call is whatever the native code
		/// wrote.
		/// </summary>
		[DllImport("sac.dll", CharSet=CharSet.Ansi)]
		public static extern UInt32 Encrypt(
			byte[] lpbyte,
			string strKey,
			ref UInt32 pdwSize,
			UInt32 dwLen);

		[DllImport("sac.dll", CharSet=CharSet.Ansi)]
		public static extern UInt32 Decrypt(
			byte[] lpbyte,
			string strKey,
			ref UInt32 pdwSize);

		[DllImport("sac.dll", CharSet=CharSet.Ansi)]
		public static extern bool IsProductKeyValid(string strProductKey);



		////////////////////////////// DLL API の wrapper

		public static ReturnCode Activate(UInt16 wVendorCode, UInt16 wPackageCode, string strProductKey, string strAuthenticationNumber, string strPackagePassword, out string strLicenseKey, string strURLPath, ConnectionFlag cf, string strConnectionParam)
		{
			StringBuilder sb = new StringBuilder(m_nLenLicenseKey + 1); // ここは(無償評価用など, はみ出る場合もあるので)ゆるくチェックする＋１バイト多く確保する
			// The builder's capacity is passed as the buffer size, so the native code is told how
			// much room it has.
			ReturnCode rc = (ReturnCode)Activate(wVendorCode, wPackageCode, strProductKey, strAuthenticationNumber, (UInt32)(sb.Capacity), sb, strURLPath, (UInt32)cf, strConnectionParam, strPackagePassword);
			// Only codes strictly above ERROR_START count as failure and empty the key, so every
			// ERROR_ value does. A return of exactly 0x80000000, or any success value, keeps the
			// buffer text.
			if((UInt32)rc > (UInt32)ReturnCode.ERROR_START)
				strLicenseKey = "";
			else
				strLicenseKey = sb.ToString();
			return rc;
		}

		public static ReturnCode Deactivate(UInt16 wVendorCode, UInt16 wPackageCode, string strProductKey, string strAuthenticationNumber, string strPackagePassword, string strURLPath, ConnectionFlag cf, string strConnectionParam)
		{
			return (ReturnCode)Deactivate(wVendorCode, wPackageCode, strProductKey, strAuthenticationNumber, strPackagePassword, strURLPath, (UInt32)cf, strConnectionParam);
		}

		public static ReturnCode CheckLicense(UInt16 wVendorCode, UInt16 wPackageCode, string strProductKey, string strAuthenticationNumber, string strLicenseKey, UInt16[] pwCookies)
		{
			// The unsigned codes are cast to the signed 16-bit types that the native CheckLicense
			// declares.
			return (ReturnCode)CheckLicense((Int16)wVendorCode, (Int16)wPackageCode, strProductKey, strAuthenticationNumber, strLicenseKey, pwCookies);
		}

		public static bool GetAuthenticationNumber(out string strAuthenticationNumber)
		{
			// Capacity 25: the 24-character length constant plus one.
			StringBuilder sb = new StringBuilder(m_nLenAuthenticationNumber + 1);
			bool r = GetAuthenticationNumber((UInt32)(sb.Capacity), sb);
			if(!r)
				strAuthenticationNumber = "";
			else
				strAuthenticationNumber = sb.ToString();
			return r;
		}

		public static bool GetDeactivationRequestKey(UInt16 wVendorCode, UInt16 wPackageCode, string strPackagePassword, string strProductKey, out string strDeactivationRequestKey)
		{
			StringBuilder sb = new StringBuilder(m_nLenDeactivationRequestKey + 1); // ここは(無償評価用など, はみ出る場合もあるので)ゆるくチェックする
			// The public wrapper takes the password before the product key, and this call reorders
			// them to the native parameter order.
			bool r = GetDeactivationRequestKey(wVendorCode, wPackageCode, strProductKey, (UInt32)(sb.Capacity), sb, strPackagePassword);
			if(!r)
				strDeactivationRequestKey = "";
			else
				strDeactivationRequestKey = sb.ToString();
			return r;
		}

	}

	////////////////////////////// サンプル ライセンスプロバイダクラス

	[Serializable]
	public class saLicense : License
	{
		private saLicenseProvider m_saLicenseProvider;
		private string m_strLicenseInfo;
		private bool m_bValid;
		private bool m_bExpired;
		private bool m_bFullFunction;

		/// <summary>
		/// A null string becomes empty, and each flag is set from a case-insensitive substring
		/// search. For example, "IsLicenseValid=True;IsLicenseExpired=False" gives Valid true,
		/// Expired false and FullFunction false.
		/// </summary>
		public saLicense(saLicenseProvider owner, string strLicenseInfo)
		{
			m_saLicenseProvider = owner;
			if(strLicenseInfo == null)
				strLicenseInfo = "";
			m_strLicenseInfo = strLicenseInfo;
			if(strLicenseInfo.ToLower(CultureInfo.InvariantCulture).IndexOf("islicensevalid=true") != -1)
				m_bValid = true;
			else
				m_bValid = false;
			if(strLicenseInfo.ToLower(CultureInfo.InvariantCulture).IndexOf("islicensefullfunction=true") != -1)
				m_bFullFunction = true;
			else
				m_bFullFunction = false;
			// Expired has the opposite default: it stays true unless the text states
			// islicenseexpired=false.
			if(strLicenseInfo.ToLower(CultureInfo.InvariantCulture).IndexOf("islicenseexpired=false") != -1)
				m_bExpired = false;
			else
				m_bExpired = true;
		}

		/// <summary>
		/// Returns the whole information string, not a separate key.
		/// </summary>
		public override string LicenseKey
		{
			get { return(m_strLicenseInfo); }
		}

		public bool Valid
		{
			get { return(m_bValid); }
		}

		public bool Expired
		{
			get { return(m_bExpired); }
		}

		public bool FullFunction
		{
			get { return(m_bFullFunction); }
		}

		/// <summary>
		/// Releases nothing; the object holds only strings, flags and the provider reference.
		/// </summary>
		public override void Dispose()
		{
		}
	}
}
