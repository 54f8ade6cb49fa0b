/*
 * Defines the currency-awarded event; its payload gives the currency type, a float amount, and
 * whether the currency was purchased.
 */
using UnityEngine;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.Core.EventAggregator;
using QuaraVio.Core;

namespace QuaraVio.NitroChimpWTCore.Events
{
	public class CurrencyAwardedArguments
	{
		public CurrencyType Type {get; set;}
		public float Amount {get; set;}
		public bool Purchased { get; set; }
	}
	public class CurrencyAwardedEvent : CompositeUnityBaseEvent<CurrencyAwardedArguments> {}
}
