namespace QuaraVio.Contracts
{
    /// <summary>
    /// Localized text by key, optionally from a named sheet; Quavarel.Language resolves it.
    /// </summary>
    public interface ILocalizationManager
    {
        bool SwitchLanguage(string langCode);
        string Get(string key);
        string Get(string key, string sheetTitle);
        bool Has(string key);
        bool Has(string key, string sheetTitle);
    }
}
