/*
 * Picks the encoding for the current culture's OEM code page once, at type load, and falls back to
 * Encoding.Default when that lookup fails; Zip comments are read and written with it.
 */
namespace C1.C1Zip
{
    using System.Text;
    using System.Globalization;

    internal class EncodingProvider
    {
        static private Encoding oemEncoding;

        static EncodingProvider()
        {
            // Assigned first, so the fallback stays in place if GetEncoding throws for the code
            // page.
            oemEncoding = Encoding.Default;
            try
            {
                int codePage = CultureInfo.CurrentCulture.TextInfo.OEMCodePage;
                oemEncoding = Encoding.GetEncoding(codePage);
            }
            catch { }
        }

        static internal Encoding OemEncoding
        {
            get
            {
                return oemEncoding;
            }
        }
    }
}
