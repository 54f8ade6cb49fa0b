/*
 * On Start, clears the view model's item comparison if none has been calculated yet, then binds
 * the view with true.
 */
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Events;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.UI
{
	[AddComponentMenu("NitroChimpWT/UI/Store profile View")]
	public class StoreProfileView : StorePanelBaseView
	{

		public StoreProfileView()
		{
		}

		protected void Start()
		{
			if (this.ViewModel != null && !this.ViewModel.ItemComparison.IsComparisonCalculated)
			{
				this.ViewModel.ClearComparison();
			}
			this.Bind(true);
		}
	}
}
