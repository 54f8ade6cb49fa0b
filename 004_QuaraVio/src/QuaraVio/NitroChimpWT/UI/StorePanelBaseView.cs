/*
 * Drives a store panel from the shared StoreViewModel. It listens to the global
 * PropertyChangedEvent and calls the overridable ItemsChanged when the configured property of the
 * configured type changes. It also slides itself in or out when a DisplayStoreElementEvent
 * arrives. Subscriptions are made in Awake and dropped in OnDestroy, and derived views override
 * ItemsChanged to rebind.
 */
using System;
using QuaraVio.Core;
using QuaraVio.Core.Binding;
using QuaraVio.Core.EventAggregator.Events;
using QuaraVio.Core.NotifyPropertyChanged;
using QuaraVio.NitroChimpWT.UI.Store.ViewModels;
using QuaraVio.NitroChimpWTCore.Events;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.UI
{
	[AddComponentMenu("NitroChimpWT/UI/Store panel base View")]
	public class StorePanelBaseView : BaseView
	{
		[SerializeField]
		private string targetPropertyName = "StoreItems";

		[SerializeField]
		private string targetTypeName = "StoreViewModel";

		private StoreViewModel viewModel;

		[SerializeField]
		private bool visibleItemDetail;

		public StoreViewModel ViewModel
		{
			get
			{
				// The model is resolved again whenever the cached one is missing or disposed. The
				// getter returns null when none can be resolved or the resolved one is already
				// disposed, so every caller must check for null.
				if (this.viewModel == null || (this.viewModel != null && this.viewModel.IsDisposed))
				{
					if (C2gs.CanResolve<StoreViewModel>())
					{
						this.viewModel = C2gs.Resolve<StoreViewModel>();
						if (this.viewModel != null && this.viewModel.IsDisposed)
						{
							this.viewModel = null;
						}
					}
					else
					{
						this.viewModel = null;
					}
				}
				return this.viewModel;
			}
		}

		protected string TargetPropertyName
		{
			get
			{
				return this.targetPropertyName;
			}
			set
			{
				this.targetPropertyName = value;
			}
		}

		protected string TargetTypeName
		{
			get
			{
				return this.targetTypeName;
			}
			set
			{
				this.targetTypeName = value;
			}
		}

		public StorePanelBaseView()
		{
		}

		protected override void Awake()
		{
			C2gs.Log("<color=cyan>Panel base awake.</color>");
			base.Awake();
			C2gs.EventAggregator.GetEvent<PropertyChangedEvent>().Subscribe(new Action<PropertyChangedEventArgs>(this.TargetPropertyChanged));
			// Panels with visibleItemDetail set never subscribe to display requests, so this class
			// never hides or shows them.
			if (!this.visibleItemDetail)
			{
				C2gs.EventAggregator.GetEvent<DisplayStoreElementEvent>().Subscribe(new Action<DisplayStoreElementArgument>(this.DisplayElementEvent));
			}
		}

		protected virtual void DisplayElementEvent(DisplayStoreElementArgument displayArguments)
		{
			bool shouldShow = (displayArguments != null ? !displayArguments.ShowDetail : false);
			// Acts only when the wanted state differs from the current one. With ShowDetail true
			// on an active panel, false differs from true and the panel hides. With ShowDetail
			// false on an active panel, nothing happens.
			if (shouldShow != base.MyGameObject.activeInHierarchy)
			{
				if (displayArguments.ShowDetail)
				{
					this.TransitionHide();
				}
				else
				{
					this.TransitionShow();
				}
			}
		}

		protected override void OnDestroy()
		{
			if (!base.IsDisposed)
			{
				C2gs.EventAggregator.GetEvent<DisplayStoreElementEvent>().Unsubscribe(new Action<DisplayStoreElementArgument>(this.DisplayElementEvent));
				C2gs.EventAggregator.GetEvent<PropertyChangedEvent>().Unsubscribe(new Action<PropertyChangedEventArgs>(this.TargetPropertyChanged));
				this.viewModel = null;
			}
			base.OnDestroy();
		}

		protected virtual void ItemsChanged()
		{
		}

		protected void TargetPropertyChanged(PropertyChangedEventArgs e)
		{
			// Both names must be non-empty and match ordinally, and the object must be active.
			// With the defaults, a StoreItems change on StoreViewModel triggers ItemsChanged.
			// Changes that arrive while the panel is inactive are dropped, not replayed.
			if ((e == null ? false : !string.IsNullOrEmpty(e.TypeName)) && string.Compare(e.TypeName, this.TargetTypeName, StringComparison.Ordinal) == 0 && base.gameObject.activeInHierarchy && (!string.IsNullOrEmpty(e.PropertyName) && string.Compare(e.PropertyName, this.TargetPropertyName, StringComparison.Ordinal) == 0))
			{
				this.ItemsChanged();
			}
		}

		protected virtual void DisablePreviousSectionBindings()
		{
		}

		private void HideComplete(EZAnimation anim)
		{
			base.gameObject.SetActive(false);
		}

		/// <summary>
		/// Each interpolator is created on first use and then shared by every instance.
		/// </summary>
		private static EZAnimation.Interpolator hideInterpolator;

		private static EZAnimation.Interpolator showInterpolator;
		private void TransitionHide()
		{
			AnimatePosition.Do(base.gameObject, EZAnimation.ANIM_MODE.By, new Vector3(0f, 0f, 0f), new Vector3(50f, 0f, 0f), hideInterpolator ?? (hideInterpolator = new EZAnimation.Interpolator(EZAnimation.linear)), 0.3f, 0f, null, HideComplete);
		}

		private void TransitionShow()
		{
			AnimatePosition.Do(base.gameObject, EZAnimation.ANIM_MODE.By, new Vector3(50f, 0f, 0f), new Vector3(0f, 0f, 0f), showInterpolator ?? (showInterpolator = new EZAnimation.Interpolator(EZAnimation.linear)), 0.3f, 0.1f, null, null);
			if (!base.gameObject.activeInHierarchy)
			{
				base.gameObject.SetActive(true);
			}
		}
	}
}
