/*
 * A serializable bundle content entry that extends PreviewElementBase. It holds a reimburse price,
 * a currency quantity and a currency id, and each property reads and writes its private field
 * directly.
 */
using System;
using UnityEngine;

[Serializable]
public class StoreBundleContentItem : PreviewElementBase
{
	public float ReimbursePrice
	{
		get
		{
			return this.reimbursePrice;
		}
		set
		{
			this.reimbursePrice = value;
		}
	}

	public float CurrencyQuantity
	{
		get
		{
			return this.currencyQuantity;
		}
		set
		{
			this.currencyQuantity = value;
		}
	}

	public string CurrencyId
	{
		get
		{
			return this.currencyId;
		}
		set
		{
			this.currencyId = value;
		}
	}

	private float currencyQuantity;

	private float reimbursePrice;

	private string currencyId = string.Empty;
}
