using QuaraVio.Core;
using QuaraVio.Core.Binding;
using QuaraVio.NitroChimpWTCore.Events;
using TMPro;
using UnityEngine;

/// <summary>
/// TextMeshPro label that shows a localized word with a fixed word of its own: the word fills a
/// "{0}" in the localized text, or follows it after a space (for example "DAY" and "3" give
/// "DAY 3"). It rewrites the label when the language switches.
/// </summary>
public class LocalizedBindingWord_TextMeshPro : LocalizedBaseBinding
{
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private string word;
    [SerializeField] private bool useUppercase;

    protected override void Reset()
    {
        text = gameObject.GetComponent<TextMeshProUGUI>();
    }

    protected override void SetValue(string value)
    {
        if (text == null)
        {
            return;
        }

        string result = value ?? string.Empty;

        if (!string.IsNullOrEmpty(word))
        {
            if (result.Contains("{0}"))
            {
                result = result.Replace("{0}", word);
            }
            else if (result.Length > 0)
            {
                result = result + " " + word;
            }
            else
            {
                result = word;
            }
        }

        text.text = useUppercase ? result.ToUpper() : result;
    }

    private void Awake()
    {
        Quavarel.EventAggregator.GetEvent<SwitchLanguageEvent>().Subscribe(OnSwitchLanguage);
    }

    private void OnDestroy()
    {
        Quavarel.EventAggregator.GetEvent<SwitchLanguageEvent>().Unsubscribe(OnSwitchLanguage);
    }

    private void OnSwitchLanguage()
    {
        UpdateText();
    }
}
