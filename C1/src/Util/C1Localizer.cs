namespace C1.Util.Localization
{
    /// <summary>
    /// String lookup for messages; no translations are held, so each text is its own result.
    /// </summary>
    internal static class C1Localizer
    {
        internal static string GetString(string text)
        {
            return text;
        }
    }
}
