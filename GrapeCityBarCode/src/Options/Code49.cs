/*
 * Holds two options, a grouping flag and a group number, carried through a comma-separated string
 * such as "Group=3", through ISerializable, and through Code49Convert for property editing.
 * ToString and the string constructor form the text round trip, and Equals compares through that
 * text. GroupNo drops values while grouping is off, so Grouping must be set first. The
 * deserializing constructor and CreateInstance both keep that order.
 */
namespace GrapeCity.BarCode.Options {
  using System;
  using System.Collections;
  using System.Globalization;
  using System.ComponentModel;
  using System.Runtime.Serialization;
  using GrapeCity.BarCode.ValueType;

  /// <summary>
  /// Code49用のオプションを設定する。
  /// </summary>
  [Serializable()]
  [TypeConverter(typeof(Code49.Code49Convert))]
  public class Code49 : ValueBase, IBarCodeOptions,ISerializable {
    /// <summary>
    /// Matches what ToString returns when grouping is off.
    /// </summary>
    internal const String Default = "";

    void IBarCodeOptions.Dummy() {
    }

 
    /// <summary>
    /// シリアル化されたデータから初期化する
    /// </summary>
    /// <param name="info">シリアル化データを格納したSerializationInfoインスタンス</param>
    /// <param name="context">転送元または転送先を記述したStreamingContextインスタンス</param>
    protected Code49(SerializationInfo info, StreamingContext context) {
      // Assigns through the properties, so Grouping must come first or the stored GroupNo would be
      // dropped.
      Grouping = (bool)info.GetValue("Grouping", typeof(bool));
      GroupNo = (int)info.GetValue("GroupNo", typeof(int));
    }
    /// <summary>
    /// インスタンスのデータをシリアル化するために使用
    /// </summary>
    /// <param name="info">シリアル化された値と型を含んでいるSerializationInfoインスタンス</param>
    /// <param name="context">シリアル化されたストリームの転送先または転送元となるStreamingContextインスタンス</param>
    void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context) {
      // Keys must match those read by the deserializing constructor.
      info.AddValue("Grouping", m_Grouping);
      info.AddValue("GroupNo", m_GroupNo);
    }

    private bool m_Grouping;
    private int m_GroupNo;
    private const string Auto = "(自動)";
    /// <summary>
    ///  Code49用のオプションクラスのインスタンスを初期化します。
    /// </summary>
    public Code49() {
    }
    /// <summary>
    ///  Code49用のオプションクラスのインスタンスを初期化します。
    /// </summary>
    /// <param name="str">シリアル化された文字列</param>
    public Code49(string str) {
      // str must not be null; its Length is read before anything else.
      if (str.Length == 0) {
        str="";
      }
      m_Grouping = false;
      m_GroupNo = 0;
      // Each comma-separated item is checked for a case-insensitive "group=" prefix followed by
      // more text; "x,Group=5" turns grouping on with number 5. A later match overrides an earlier
      // one and a bare "group=" is ignored. Non-numeric text makes Int32.Parse throw, and no 0 to
      // 8 range check is applied here.
      foreach(string s in str.Split(',')) {
        if (s.Length > 6 && s.Substring(0, 6).ToLower(CultureInfo.CurrentCulture) == "group=") {
          m_Grouping = true;
          m_GroupNo = Int32.Parse(s.Substring(6), CultureInfo.CurrentCulture);
        }
      }
    }

    /// <summary>
    /// 2 つのインスタンスが等しいかどうかを返します。
    /// </summary>
    /// <param name="obj">比較対象のインスタンス</param>
    /// <returns>等しい場合はtrue,そうでない場合はfalseを返します。</returns>
    public override bool Equals(object obj) {
      // Compares serialized text, so any object whose ToString gives "Group=3", including that
      // plain string, equals an instance with grouping on and number 3.
      return obj!=null && obj.ToString()==ToString();
    }
    /// <summary>
    /// 既定のハッシュ関数として機能します。
    /// </summary>
    /// <returns>ハッシュ値</returns>
    public override int GetHashCode() {
      return base.GetHashCode();
    }
    /// <summary>
    /// オブジェクトをシリアル化された文字列で返します。
    /// </summary>
    /// <returns>文字列</returns>
    public override string ToString() {
      // Each item gets a leading comma and the first is stripped: grouping on with 3 gives
      // "Group=3", grouping off gives "".
      string str="";
      if (m_Grouping) {
        str+=",Group="+m_GroupNo;
      }
      if (str.Length == 0) {
        return "";
      }
      return str.Substring(1);
    }

    /// <summary>
    /// グループ化フラグ
    /// </summary>
    [NotifyParentProperty(true)]
    [DefaultValue(false)]
    [ResDescription("Code49.Grouping")]
    public bool Grouping {
      get { return m_Grouping;}
      set {
        m_Grouping=value;
        // Switching grouping off resets the number to 0, so re-enabling starts from 0.
        if (!m_Grouping) {
          m_GroupNo=0;
        }
        NotifyChangeValue();
      }
    }

    /// <summary>
    /// グループ番号
    /// </summary>
    [NotifyParentProperty(true)]
    [DefaultValue(0)]
    [ResDescription("Code49.GroupNo")]
    public int GroupNo {
      get {
        return m_GroupNo;
      }
      set {
        // While grouping is off the value is discarded but NotifyChangeValue still runs; while on,
        // only 0 to 8 is accepted, otherwise ParameterError is thrown.
        if (m_Grouping) {
          if (value < 0 || value > 8) {
            throw new BarCodeException(BarCodeException.EnumErrorCode.ParameterError,"0～8の値を指定して下さい");
          }
          m_GroupNo=value;
        }
        NotifyChangeValue();
      }
    }

    /// <summary>
    /// Code49用のTypeConverterです。
    /// </summary>
    /// <seealso cref="System.ComponentModel.TypeConverter"/>
    public class Code49Convert : TypeConverterBase {

      /// <overloads>
      /// <summary>
      /// オブジェクトを指定したタイプに変換します。
      /// </summary>
      /// <summary>
      /// 指定したオブジェクトを、指定した書式、文化情報で、指定したタイプに変換します。
      /// </summary>
      /// </overloads>
      /// <seealso cref="System.ComponentModel.TypeConverter.ConvertFrom"/>
      /// <param name="context">書式情報</param>
      /// <param name="culture">文化情報</param>
      /// <param name="value">変換したいオブジェクト</param>
      /// <returns>変換後のオブジェクト。</returns>
      public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
        if (value is String) {
          return new Code49(value.ToString());
        }
        return base.ConvertFrom(context,culture,value);
      }
      ///<summary>
      /// TypeConverterをサポートする場合にプロパティを取得します。
      ///</summary>
      ///<returns>プロパティ値を格納したコレクション</returns>
      ///<param name="context">書式情報</param>
      ///<param name="value">オブジェクト配列</param>
      ///<param name="attributes">属性配列</param>
      public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context,object value,Attribute[] attributes) {
        PropertyDescriptorCollection pd=TypeDescriptor.GetProperties(value);
        // Lists Grouping before GroupNo.
        return pd.Sort(new string[]{"Grouping","GroupNo"});
      }
   
      ///<summary>
      /// インスタンスを作成するかどうかを取得します。
      ///</summary>
      ///<returns>インスタンスを作成する場合は true </returns>
      ///<param name="context">書式情報</param>
      public override bool GetCreateInstanceSupported(ITypeDescriptorContext context) {
        return true;
      }
      ///<summary>
      /// プロパティインスタンスの修正生成を行ないます。
      ///</summary>
      ///<returns>作成された修正インスタンス。</returns>
      ///<param name="context">書式情報</param>
      ///<param name="propertyValues">プロパティのリスト</param>
      public override object CreateInstance(ITypeDescriptorContext context,IDictionary propertyValues) {
        Code49 t=new Code49();
        // Grouping is assigned first so the GroupNo setter keeps the value; with grouping on, a
        // GroupNo outside 0 to 8 throws here.
        t.Grouping=(bool)propertyValues["Grouping"];
        t.GroupNo=(int)propertyValues["GroupNo"];
        return t;
      }

    }
  }
}
