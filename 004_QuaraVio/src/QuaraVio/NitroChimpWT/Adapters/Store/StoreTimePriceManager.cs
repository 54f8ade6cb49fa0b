/*
 * Supplies the hard currency type that the base class requires, fixed at 2. All other behaviour
 * comes from StoreTimePriceManagerBase.
 */
using UnityEngine;
using QuaraVio.Store.Controllers;

namespace QuaraVio.NitroChimpWT.Adapters.Store
{
	public class StoreTimePriceManager : StoreTimePriceManagerBase
	{
	    #region implemented abstract members of StoreTimePriceManagerBase

		public override int HardCurrencyType
	    {
	        get
	        {
	            return 2;
	        }
	    }

	    #endregion

	    public StoreTimePriceManager()
		{
		}
	}
}
