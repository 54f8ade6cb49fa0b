/*
 * Holds an ordered list of items of type T inside a Unity ScriptableObject and exposes it through
 * the IAssetCollection editing operations. Unity serializes the protected definition list.
 * Collection hands out that live list, while Definition copies it to or from an array. New items
 * are built with Activator.CreateInstance, so T needs a public parameterless constructor. The Can…
 * checks all return true here and are virtual, so subclasses can restrict editing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QuaraVio.Contracts;
using System.Linq;

namespace QuaraVio.Core.AssetCollections
{
	[Serializable]
	public class AssetCollection<T> : AssetCollection, IAssetCollection where T : IAssetCollectionItem
	{
		public AssetCollection ()
		{
		}

		[SerializeField]
		protected List<T> definition = new List<T>();

		public virtual ICollection Collection{
			get {
				return this.definition;
			}
		}

		/// <summary>
		/// Each get builds a fresh array, so writing into it does not change the collection; the
		/// setter replaces the list with a copy of the given array.
		/// </summary>
		public T[] Definition {
			get {
				return this.definition.ToArray();
			}
			set {
				this.definition = new List<T>(value);
			}
		}

		public virtual IAssetCollectionItem AddItem ()
		{
			T assetObject = Activator.CreateInstance<T> ();
			this.definition.Add(assetObject);
            return assetObject;
		}

		public virtual bool CanInsertItem ()
		{
			return true;
		}

		public virtual bool CanRepositionItem ()
		{
			return true;
		}

		public virtual bool CanAddItem ()
		{
			return true;
		}

		public IAssetCollectionItem GetItemAtIndex (int index)
		{
			return this.definition[index];
		}

		public int GetItemIndex (IAssetCollectionItem item)
		{
			// An item of another type makes this cast throw InvalidCastException; an item not in
			// the list gives -1.
			T assetCollectionItem = (T)item;
			return this.definition.IndexOf(assetCollectionItem);
		}

		/// <summary>
		/// List.Insert puts the new item at insertAfterIndex itself and shifts the rest right;
		/// valid values run from 0 to Count.
		/// </summary>
		public virtual IAssetCollectionItem InsertItem (int insertAfterIndex)
		{
			T assetObject = Activator.CreateInstance<T> ();
			this.definition.Insert(insertAfterIndex, assetObject);
			return assetObject;
		}

		public void RemoveItem (IAssetCollectionItem itemToRemove)
		{
			T assetCollectionItem = (T)itemToRemove;
			if (assetCollectionItem == null) {
				Quavarel.LogError("Item to remove is not of a valid type");
				return;
			}
			this.definition.Remove(assetCollectionItem);
		}

		/// <summary>
		/// Swaps rather than shifts: for [A, B, C], moving C to 0 gives [C, B, A].
		/// </summary>
		public void RepositionItem (IAssetCollectionItem item, int desiredPosition)
		{
			T assetCollectionItem = (T)item;
			T otherItem = this.definition[desiredPosition];
			int currentIndex = this.definition.IndexOf(assetCollectionItem);
			this.definition[desiredPosition] = assetCollectionItem;
			this.definition[currentIndex] = otherItem;
		}

		public virtual void ResetCollectionPurchaseData ()
		{
			for (int i = 0; i < Definition.Length; i++) {
				Definition[i].ResetPurchaseData();
			}
		}
	}

	[Serializable]
	public class AssetCollection : ScriptableObject
	{
		public AssetCollection ()
		{
		}

		public static string ASSET_COLLECTION_BASE_PATH = "Assets/GameAssets/Resources/AssetCollections/";
	}
}
