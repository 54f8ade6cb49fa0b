/*
 * Reads one field of the bundle preview entry at an index: reimburse text, currency id, currency
 * quantity, or whether a reimburse price applies. When itemList is null or the index is at or past
 * listCount, each getter returns its default of an empty string, 0 or false.
 */
using UnityEngine;

public class StoreBundlePreviewList : PreviewElementListBase<StoreBundleContentItem> {

	/******	Public Functions		******/
	public string GetReimbursePriceAt(int index){
		string returnString = string.Empty;

		if( itemList != null && index < listCount){
			// Example: a ReimbursePrice of 50 gives "Reimburse 50".
			returnString = string.Format("Reimburse {0}",itemList[index].ReimbursePrice) ;
		}//if

		return returnString;
	}//GetReimbursePriceAt
	
	public string GetCurrencyIdAt(int index){
		string returnString = string.Empty;
		
		if( itemList != null && index < listCount){
			returnString = itemList[index].CurrencyId;
		}//if
		
		return returnString;
	}//GetCurrencyIdAt
	public float GetCurrencyQuantityAt(int index){
		float returnVal = 0.0f;
		
		if( itemList != null && index < listCount){
			returnVal = itemList[index].CurrencyQuantity;
		}//if
		
		return returnVal;
	}//GetCurrencyQuantityAt

	public bool ShowReimbursePriceAt(int index){
		bool returnVal = false;

		if( itemList != null && index < listCount){
			// A ReimbursePrice of 0 or below returns false.
			returnVal = itemList[index].ReimbursePrice > 0.0f;
		}//if
		
		return returnVal;
	}//ShowReimbursePriceAt
}//storeBundlePreviewList
