/*
 * Implements ILocalizationManager by forwarding every call, with its arguments, to the static
 * Language class and returning that class's result unchanged.
 */
using QuaraVio.Contracts;

public class LocalizationPackageAdapter : ILocalizationManager {
    public LocalizationPackageAdapter() {}

	public bool SwitchLanguage(string langCode) {
		return Language.SwitchLanguage(langCode);
	}

	public string Get(string key) {
		return Language.Get(key);
	}

	public string Get(string key, string sheetTitle) {
		return Language.Get(key, sheetTitle);
	}

	public bool Has(string key) {
		return Language.Has(key);
	}

	public bool Has(string key, string sheetTitle) {
		return Language.Has(key, sheetTitle);
	}
}
