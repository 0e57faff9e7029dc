using System;
using System.Runtime.Serialization;

namespace GrapeCity.BarCode
{
	#region BarCodeException
	/// <summary>
	/// バーコードのプロパティで投げられる例外とエラーコードです。
	/// </summary>
	[Serializable()]
	public class BarCodeException : ApplicationException
	{
		internal string m_Message;
		internal EnumErrorCode m_ErrorCode;
		/// <summary>
		/// バーコードの設定等で起きるエラーコードです。
		/// </summary>
		public enum EnumErrorCode : int
		{
			/// <summary>
			/// (1) データがありません。
			/// </summary>
			NotHaveValue = 0x0001,
			/// <summary>
			/// (2) メモリアライメントエラー。
			/// </summary>
			ConvertBitmapStrideError,
			/// <summary>
			/// (3) フィールドの値が違います。
			/// </summary>
			ValueError,
			/// <summary>
			/// (5) 使用できない文字があります。
			/// </summary>
			BadValue = 5,
			/// <summary>
			/// (6) データが大きすぎます。
			/// </summary>
			TooBigValue,
			/// <summary>
			/// (7) グループは設定しきれません。
			/// </summary>
			NoMoreGroup,
			/// <summary>
			/// (8) パラメータが無効です。
			/// </summary>
			ParameterError,
			/// <summary>
			/// (9) コンポジットコードは連結しきれません。
			/// </summary>
			NoMoreConnection,
			/// <summary>
			/// (10) 連結しているコードにオーバレイのデータがあります。
			/// </summary>
			OverConnection,
			/// <summary>
			/// (100) 内部エラー (ATOL)。
			/// </summary>
			InternalErrorAtoL	= 100,
			/// <summary>
			/// (101) バイナリのデータ数がバーコードの容量を超えています。
			/// </summary>
			InternalErrorPDF417CodeConv,
		}
		/// <summary>
		/// エラーコードなどのエラーメッセージ構造体です。
		/// </summary>
		private struct ErrorMessage
		{
			/// <summary>
			/// エラーコードです。
			/// </summary>
			public EnumErrorCode Code;
			/// <summary>
			/// エラーメッセージです。
			/// </summary>
			public string Message;
			/// <summary>
			/// エラーメッセージをリソースから取得して作成します。
			/// </summary>
			/// <param name="cd">エラーコード。</param>
			public ErrorMessage(EnumErrorCode cd)
			{
				Code = cd;
				// The resource key is "bcd.err." plus the enum member name, so renaming a member
				// changes which message is looked up.
				Message = (new ResDescriptionAttribute("bcd.err." + cd.ToString())).Description;
			}
			/// <summary>
			/// エラーメッセージを直接作成します。
			/// </summary>
			/// <param name="cd">エラーコード。</param>
			/// <param name="msg">エラーメッセージ。</param>
			public ErrorMessage(EnumErrorCode cd,string msg)
			{
				Code = cd;
				Message = msg;
			}
			/// <summary>
			/// エラーメッセージです。
			/// </summary>
			public static ErrorMessage[] Messages = new ErrorMessage[]
			{
				new ErrorMessage(EnumErrorCode.NotHaveValue),
				new ErrorMessage(EnumErrorCode.ConvertBitmapStrideError,"ConvertBitmap Error"),
				new ErrorMessage(EnumErrorCode.ValueError),
					new ErrorMessage(EnumErrorCode.BadValue),
					new ErrorMessage(EnumErrorCode.TooBigValue),
					new ErrorMessage(EnumErrorCode.NoMoreGroup),
					new ErrorMessage(EnumErrorCode.ParameterError),
					new ErrorMessage(EnumErrorCode.NoMoreConnection),
					new ErrorMessage(EnumErrorCode.OverConnection),
					new ErrorMessage(EnumErrorCode.InternalErrorAtoL,"Internal error (ATOL)"),
					new ErrorMessage(EnumErrorCode.InternalErrorPDF417CodeConv,"Internal error (PDF417:CodeConv)"),
			};
		}
		#region override
		/// <summary>
		/// BarCodeExceptionのバージョンです。
		/// </summary>
		public BarCodeException()
		{
		}
		/// <summary>
		/// BarCodeExceptionのバージョンです。
		/// </summary>
		/// <param name="message">エラーの原因を説明するメッセージ。</param>
		public BarCodeException(string message)
			: base(message)
		{
		}
		/// <summary>
		/// BarCodeExceptionのバージョンです。
		/// </summary>
		/// <param name="message">エラーの原因を説明するメッセージ。</param>
		/// <param name="innerException">現在の例外の原因である例外。内部例外が指定されていない場合は null 参照。</param>
		public BarCodeException(string message,Exception innerException)
			: base(message,innerException)
		{
		}
		/// <summary>
		/// BarCodeExceptionのバージョンです。
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected BarCodeException(SerializationInfo info, StreamingContext context)
			:base(info , context)
		{
		}
		/// <summary>
		/// BarCodeExceptionのバージョンです。
		/// </summary>
		/// <param name="code">エラーコード。</param>
		public BarCodeException(EnumErrorCode code)
		{
			// m_ErrorCode stays at its default of 0 for the constructors that take no code, and 0
			// is not a member of EnumErrorCode.
			this.m_ErrorCode = code;
			int i;
			// A linear search by code, because the table is ordered but not indexed by code (codes
			// skip 4 and jump to 100).
			for (i = 0;i < ErrorMessage.Messages.Length;i++){
				if (ErrorMessage.Messages[i].Code == code){
					break;
				}
			}
			if (i < ErrorMessage.Messages.Length){
				this.m_Message = ErrorMessage.Messages[i].Message;
			}
			else{
				// A code with no table entry still gets a message, built from the enum name,
				// rather than leaving it null.
				this.m_Message = "Error = " + code;
			}
		}
		/// <summary>
		/// BarCodeExceptionのバージョンです。
		/// </summary>
		/// <param name="code">エラーコード。</param>
		/// <param name="message">エラーの原因を説明するメッセージ。</param>
		public BarCodeException(EnumErrorCode code,string message)
		{
			this.m_ErrorCode = code;
			this.m_Message = message;
		}
		/// <summary>
		/// エラーメッセージを取得します。
		/// </summary>
		public override string Message
		{
			get
			{
				// Constructors that take only a plain string leave m_Message null, so the base
				// message is used for them.
				return m_Message ?? base.Message;
			}
		}
		/// <summary>
		/// エラーコードを取得します。
		/// </summary>
		public EnumErrorCode ErrorCode
		{
			get
			{
				return m_ErrorCode;
			}
		}
		#endregion
	}
	#endregion
}
