/*
 * Shows localized strings in a uGUI Text, optionally uppercased, and refreshes them through the
 * base binding whenever a language switch event fires.
 */
using UnityEngine;
using UnityEngine.UI;
using QuaraVio.Core;
using QuaraVio.Core.Binding;
using QuaraVio.NitroChimpWTCore.Events;

public class LocalizedBinding_uGUI : LocalizedBaseBinding 
{
	[SerializeField] private Text   text;
	[SerializeField] private bool   useUppercase;

	protected override void Reset()
	{
		text = gameObject.GetComponent<Text>();
	}
	
	protected override void SetValue(string value)
	{
		// Null or empty values clear the label, so ToUpper never runs on null.
		if(string.IsNullOrEmpty(value))
			text.text = string.Empty;
		else
			text.text = useUppercase ? value.ToUpper() : value;
	}
	
	private void Awake()
	{
		C2gs.EventAggregator.GetEvent<SwitchLanguageEvent>().Subscribe(OnSwitchLanguage);
	}
	
	private void OnDestroy()
	{
		// Pairs with the Awake subscription so destroyed objects stop receiving language switches.
		C2gs.EventAggregator.GetEvent<SwitchLanguageEvent>().Unsubscribe(OnSwitchLanguage);
	}
	
	private void OnSwitchLanguage()
	{
		UpdateText();
	}
}
