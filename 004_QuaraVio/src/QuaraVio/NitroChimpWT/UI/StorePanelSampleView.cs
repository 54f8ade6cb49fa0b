/*
 * Keeps four mutually exclusive panel-selection flags for bindings to read. Start binds the view,
 * publishes a default DisplayStoreElementArgument to listeners such as the store panels, and then
 * selects panel 0, so exactly one flag is true from then on.
 */
using QuaraVio.Core;
using QuaraVio.Core.Binding;
using QuaraVio.NitroChimpWT.UI.Store.ViewModels;
using QuaraVio.NitroChimpWTCore.Events;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.UI
{
	[AddComponentMenu("NitroChimpWT/UI/Store sample View")]
	public class StorePanelSampleView : BaseView
	{
		public bool IsPanel0Selected { get; set; }

		public bool IsPanel1Selected { get; set; }

		public bool IsPanel2Selected { get; set; }

		public bool IsPanel3Selected { get; set; }

		public StorePanelSampleView()
		{
		}

		/// <summary>
		/// Each LoadPanel method writes all four flags, so the previous selection is cleared in the
		/// same call.
		/// </summary>
		public void LoadPanel0()
		{
			this.IsPanel0Selected = true;
			this.IsPanel1Selected = false;
			this.IsPanel2Selected = false;
			this.IsPanel3Selected = false;
		}

		public void LoadPanel1()
		{
			this.IsPanel0Selected = false;
			this.IsPanel1Selected = true;
			this.IsPanel2Selected = false;
			this.IsPanel3Selected = false;
		}

		public void LoadPanel2()
		{
			this.IsPanel0Selected = false;
			this.IsPanel1Selected = false;
			this.IsPanel2Selected = true;
			this.IsPanel3Selected = false;
		}

		public void LoadPanel3()
		{
			this.IsPanel0Selected = false;
			this.IsPanel1Selected = false;
			this.IsPanel2Selected = false;
			this.IsPanel3Selected = true;
		}

		protected void Start()
		{
			this.Bind();
			DisplayStoreElementArgument displayStoreElementArgument = new DisplayStoreElementArgument();
			C2gs.EventAggregator.GetEvent<DisplayStoreElementEvent>().Publish(displayStoreElementArgument);
			this.LoadPanel0();
		}
	}
}
