/*
 * Encodes the data as CODE 128 after prefixing the FUNC1 marker, so the base class writes
 * CODE_FUNC1 right after the start value.
 */
namespace GrapeCity.BarCode
{
	/// <summary>
	/// CODE 128をベースにしたEAN128
	/// </summary>
	internal class EAN128 : Code128
	{
		// データをCODE128 のキャラクタ列に変換します。
		protected override void OnCodeConv()
		{
			byte[] tmp = new byte[m_Symbol.Length + 1];
			tmp[0] = FUNC1;
			for ( int i = 0; i < m_Symbol.Length; i++ )
			{
				tmp[i+1] = m_Symbol[i];
			}
			m_Symbol = tmp;
			if ( FixLength != -1 )
				FixLength ++;
			base.OnCodeConv();
		}
	}
}
