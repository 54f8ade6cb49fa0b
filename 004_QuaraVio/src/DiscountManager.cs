/*
 * Loads store discount settings from a remote text file holding XML, then merges them with saved
 * and push-delivered promotions into per-item discount values. Start runs a coroutine that
 * downloads the text. ParceXmlFile then fills itemsDiscounts, categoriesDiscounts, the bike
 * upgrade percentage and the promotion lifetime. After that it folds unexpired saved promotions
 * and the current push discounts into itemsDiscounts, keeping the larger value per key. Newly
 * applied push discounts are timestamped and written back to PlayerPrefs as JSON. SetDealNewValue
 * turns a price and a fraction into a floored sale price.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using QuaraVio.Store;
using QuaraVio.Core;
using QuaraVio.Store.StoreEntities;
using QuaraVio.NitroChimpWT.Adapters.Store;
using System.Xml;
using System.Xml.Linq;
using System.IO;

public class DiscountManager : MonoBehaviour
{
    /// <summary>
    /// Raw body of the downloaded config, set by GetMessageFromServer just before parsing; the XML
    /// step is skipped while it is null or empty.
    /// </summary>
    string xmlString;


    string serverUrl = "https://config.example/files/DiscountConfigFile.txt";

    /// <summary>
    /// Keyed by store item name or push item key; when sources overlap, values are compared so the
    /// larger discount is kept.
    /// </summary>
    public Dictionary<string, float> itemsDiscounts = new Dictionary<string, float>();
    public Dictionary<int, float> categoriesDiscounts = new Dictionary<int, float>();

    private int storeCategory;
    private string storeItemName;
    private bool buyDeal;
    private float discountPercentage;
    public float bikeUpgradeDiscountPercentage;

    /// <summary>
    /// The first set flag, checked in the order minutes, hours, days, picks the unit
    /// CompareDiscountTime measures promotion age in. Each flag is set from whether the matching
    /// PromoTime attribute is nonzero.
    /// </summary>
    private bool checkMinutes;
    private bool checkHours;
    private bool checkDays;
    /// <summary>
    /// Lifetime of a saved promotion, in the unit chosen by the check flags; a PromoTime element's
    /// DiscountTimer replaces it.
    /// </summary>
    private double promotionsTime = 48;


    static DiscountManager instance;
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null before this component awakes and after
    /// it is destroyed.
    /// </summary>
    public static DiscountManager Instance
    {
        get { return instance; }
    }

    public void ParceXmlFile()
    {
        if (!string.IsNullOrEmpty(xmlString)) {
            C2gs.Log("-->> xml no es empty");
            // Reads node by node; each branch below matches one element name and takes its values
            // from attributes.
            XmlReader reader = XmlReader.Create(new StringReader(xmlString));
            while (reader.Read()) {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == "info") {
                    C2gs.Log("-->> reading xml");
                    string _storeItemName = reader.GetAttribute("storeItemName");
                    // A missing attribute converts to 0, so an info element without a percentage,
                    // or without a name, fails the check below and is skipped.
                    float _discountPercentage = Convert.ToSingle(reader.GetAttribute("discountPercentage"), System.Globalization.CultureInfo.InvariantCulture);

                    if (!string.IsNullOrEmpty(_storeItemName) && _discountPercentage > 0) {
                        C2gs.Log("-->> agregando al diccionario");
                        storeItemName = _storeItemName;
                        itemsDiscounts.Add(_storeItemName, _discountPercentage);
                    }
                }

                if (reader.NodeType == XmlNodeType.Element && reader.Name == "categoryDiscount") {
                    C2gs.Log("-->> reading xml");
                    // A missing storeCategory converts to 0, which passes the > -1 check; only the
                    // first percentage seen for a category is kept.
                    int _storeCategory = Convert.ToInt32(reader.GetAttribute("storeCategory"));
                    float _discountPercentage = Convert.ToSingle(reader.GetAttribute("discountPercentage"), System.Globalization.CultureInfo.InvariantCulture);

                    if (_storeCategory > -1 && !categoriesDiscounts.ContainsKey(_storeCategory)) {
                        categoriesDiscounts.Add(_storeCategory, _discountPercentage);
                    }
                }

                if (reader.NodeType == XmlNodeType.Element && reader.Name == "bikeUpgradeDiscount") {
                    float _discountPercentage = Convert.ToSingle(reader.GetAttribute("discountPercentage"), System.Globalization.CultureInfo.InvariantCulture);

                    // A later bikeUpgradeDiscount element overwrites an earlier one.
                    bikeUpgradeDiscountPercentage = _discountPercentage;

                }

                if (reader.NodeType == XmlNodeType.Element && reader.Name == "PromoTime") {
                    double _discountTimer = Convert.ToDouble(reader.GetAttribute("DiscountTimer"), System.Globalization.CultureInfo.InvariantCulture);
                    int _minutes = Convert.ToInt32(reader.GetAttribute("Minutes"));
                    int _hours = Convert.ToInt32(reader.GetAttribute("Hours"));
                    int _days = Convert.ToInt32(reader.GetAttribute("Days"));
                    // Example: Minutes=0, Hours=1, Days=0 with DiscountTimer=48 means saved
                    // promotions expire 48 hours after they were recorded.
                    if(_minutes == 0) {
                        checkMinutes = false;
                    } else {
                        checkMinutes = true;
                    }
                    if (_hours == 0) {
                        checkHours = false;
                    } else {
                        checkHours = true;
                    }
                    if (_days == 0) {
                        checkDays = false;
                    } else {
                        checkDays = true;
                    }

                    promotionsTime = _discountTimer;
                }
            }
        }

        // Restores the promotions saved as JSON at the end of an earlier pass of this method.
        if(!String.IsNullOrEmpty(PlayerPrefs.GetString("persistentPromotions"))) {
            OneSignalPromotionsList oneSignalPrefsPromotions = new OneSignalPromotionsList();
            string prefsPromotions = PlayerPrefs.GetString("persistentPromotions");
            oneSignalPrefsPromotions = JsonUtility.FromJson<OneSignalPromotionsList>(prefsPromotions);
            
            if (oneSignalPrefsPromotions.listPromotions.Count > 0) {
                for (int i = 0; i < oneSignalPrefsPromotions.listPromotions.Count; i++) {
                    // Parses the round-trip "O" string written when the promotion was recorded.
                    DateTime dateAdded = DateTime.ParseExact(oneSignalPrefsPromotions.listPromotions[i].promotionTime, "O", System.Globalization.CultureInfo.InvariantCulture);

                    if(!CompareDiscountTime(DateTime.Now, dateAdded)) {
                        
                        if (!itemsDiscounts.ContainsKey(oneSignalPrefsPromotions.listPromotions[i].itemKey)) {
                            itemsDiscounts.Add(oneSignalPrefsPromotions.listPromotions[i].itemKey, oneSignalPrefsPromotions.listPromotions[i].discount);
                        } else {
                            if (itemsDiscounts[oneSignalPrefsPromotions.listPromotions[i].itemKey] < oneSignalPrefsPromotions.listPromotions[i].discount) {
                                itemsDiscounts[oneSignalPrefsPromotions.listPromotions[i].itemKey] = oneSignalPrefsPromotions.listPromotions[i].discount;
                            }
                        }
                    } else {
                        // Removing the expired entry shifts the next one into index i, so i is
                        // stepped back to revisit that slot.
                        DeleteDiscountFromList(oneSignalPrefsPromotions.listPromotions, oneSignalPrefsPromotions.listPromotions[i]);
                        i--;
                    }
                }
            }
        }

        // Push discounts are applied after the saved ones, so each can raise an existing value but
        // never lower it.
        if (OneSignalController.Instance.pushDiscounts.Count > 0) {
            OneSignalPromotionsList oneSignalPromotions = new OneSignalPromotionsList();
            foreach (KeyValuePair<string, float> pusDiscount in OneSignalController.Instance.pushDiscounts) {

                OneSignalPromotions oneSignalPromotion = new OneSignalPromotions();

                if (itemsDiscounts.ContainsKey(pusDiscount.Key)) {
                    if (itemsDiscounts[pusDiscount.Key] < pusDiscount.Value) {
                        itemsDiscounts[pusDiscount.Key] = pusDiscount.Value;
                        oneSignalPromotion.itemKey = pusDiscount.Key;
                        oneSignalPromotion.discount = pusDiscount.Value;
                        oneSignalPromotion.promotionTime = DateTime.Now.ToString("O");
                    }
                } else {
                    itemsDiscounts.Add(pusDiscount.Key, pusDiscount.Value);
                    oneSignalPromotion.itemKey = pusDiscount.Key;
                    oneSignalPromotion.discount = pusDiscount.Value;
                    oneSignalPromotion.promotionTime = DateTime.Now.ToString("O");
                }
                // promotionTime is only set when the discount was new or raised, so keys left
                // unchanged are not added to the saved list.
                if (!string.IsNullOrEmpty(oneSignalPromotion.promotionTime)) {
                    oneSignalPromotions.listPromotions.Add(oneSignalPromotion);
                }
            }

            string oneSignalPromotion_json = JsonUtility.ToJson(oneSignalPromotions);
            // The saved JSON is replaced by only the promotions recorded in this pass.
            PlayerPrefs.SetString("persistentPromotions", oneSignalPromotion_json);
        }
    }

    /// <summary>
    /// Returns true once the promotion's age, in the unit picked by the check flags, reaches
    /// promotionsTime. Example: with checkHours set, promotionsTime 48 and a promotion added 50
    /// hours ago, 50 &gt;= 48 gives expired. With no flag set the age stays 0, so it counts as
    /// expired only when promotionsTime is 0 or less.
    /// </summary>
    private bool CompareDiscountTime(DateTime now, DateTime dateAdded) {
        bool outTime = false;
        double totalTime = 0;
        if (checkMinutes) {
            TimeSpan timeSpan = now - dateAdded;
            totalTime = timeSpan.TotalMinutes;
        } else if (checkHours) {
            TimeSpan timeSpan = now - dateAdded;
            totalTime = timeSpan.TotalHours;
        } else if (checkDays) {
            TimeSpan timeSpan = now - dateAdded;
            totalTime = timeSpan.TotalDays;
        }
        
        if (totalTime >= promotionsTime) {
            outTime = true;
        }

        return outTime;
    }

    /// <summary>
    /// Removes the first entry equal to itemToRemove (by reference for this class); an empty list
    /// is left as is.
    /// </summary>
    private void DeleteDiscountFromList(List<OneSignalPromotions> list, OneSignalPromotions itemToRemove) {
        if(list.Count > 0) {
            list.Remove(itemToRemove);
        }
    }

    public void ApplyDiscount()
    {
        if (itemsDiscounts.Count > 0) {

            foreach (KeyValuePair<string, float> itemsDiscount in itemsDiscounts) {
            }
        }
        
    }

    /// <summary>
    /// Subtracts discount as a fraction of the price and floors the result; a discount of 0 or less
    /// returns the floored original. Example: 99 and 0.15 give 99 - 14.85 = 84.15, floored to 84.
    /// </summary>
    public float SetDealNewValue(float normalValue, float discount)
    {
        var newValue = normalValue;
        if (discount > 0)
        {
            newValue = normalValue - ((normalValue * discount));
        }
        return (float)Math.Floor(newValue);
    }

    /// <summary>
    /// Waits for the download before parsing, so the discount tables stay empty until the response
    /// arrives.
    /// </summary>
    IEnumerator GetMessageFromServer()
    {
        WWW www = new WWW(serverUrl);
        yield return www;
        xmlString = www.text;
        yield return null;
        ParceXmlFile();
        ApplyDiscount();
    }

    void Start()
    {
        StartCoroutine("GetMessageFromServer");
    }

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// Serializable so JsonUtility can write and read the promotion list kept in PlayerPrefs;
    /// promotionTime holds a round-trip "O" timestamp.
    /// </summary>
    [System.Serializable]
    public class OneSignalPromotions {
        public string itemKey;
        public string promotionTime;
        public float discount;
    }
    [System.Serializable]
    public class OneSignalPromotionsList {
        public List<OneSignalPromotions> listPromotions = new List<OneSignalPromotions>();
    }
    
}
