using System.Collections.Generic;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.Store.StoreEntities;
using UnityEngine;

/// <summary>
/// Preview of the store items the player unlocks at the next level, opened from the profile
/// widget on the map. Registers itself as a singleton while alive.
/// </summary>
public class UnlockedItemsNotificatorIntegration : PreviewPanelIntegrationBase
{
    #region Inspector variables

    [SerializeField]
    private UnlockItemPreviewElementList previewElementList;

    #endregion

    #region Private variables

    private StoreCatalogController catalogController;
    private ProfileManager profileManager;

    #endregion

    /// <summary>
    /// True while the next-level preview is open, so the map does not bring its HUD in over it.
    /// </summary>
    public static bool isLevelupPreview;

    #region Properties

    public StoreCatalogController CatalogController
    {
        get
        {
            if (catalogController == null && Quavarel.CanResolve<StoreCatalogController>())
            {
                catalogController = Quavarel.Resolve<StoreCatalogController>();
            }
            return catalogController;
        }
    }

    public ProfileManager ProfileManager
    {
        get
        {
            if (profileManager == null && Quavarel.CanResolve<ProfileManager>())
            {
                profileManager = Quavarel.Resolve<ProfileManager>();
            }
            return profileManager;
        }
    }

    protected override bool CanDismissWithSoftKey
    {
        get { return AndroidSoftkeyController.State == AndroidSoftkeyController.UIState.UnlockedItems; }
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Lists the vehicles and gear that unlock at the player's next level and opens the preview.
    /// Nothing opens when no item unlocks there.
    /// </summary>
    public void PreviewNextUnlockedItems()
    {
        if (CatalogController == null || ProfileManager == null || ProfileManager.CurrentPlayerProfile == null)
        {
            Quavarel.LogWarning("Unlocked items preview: catalogue or profile not available");
            return;
        }

        int nextLevel = ProfileManager.CurrentPlayerProfile.CurrentLevel + 1;
        List<StoreItem> nextLevelItems = CatalogController.RetrieveUnlockedItemsOnLevel(nextLevel);

        if (nextLevelItems.Count == 0)
        {
            Quavarel.Log(string.Format("No store items unlock at level {0}", nextLevel));
            return;
        }

        if (previewElementList != null)
        {
            previewElementList.ItemList = BuildPreviewList(nextLevelItems).ToArray();
        }

        isLevelupPreview = true;
        Refresh();

        if (mainFSM != null)
        {
            AndroidSoftkeyController.State = AndroidSoftkeyController.UIState.UnlockedItems;
            mainFSM.SendEvent("BringIn");
            enabled = true;
        }
    }

    public override void Dismiss(bool disableFSM = false)
    {
        isLevelupPreview = false;

        if (mainFSM != null)
        {
            AndroidSoftkeyController.RevertState();
            mainFSM.SendEvent("Dismiss");
        }

        if (disableFSM)
        {
            ToggleFsm(false);
        }
    }

    public override void Refresh()
    {
        ToggleFsm(true);

        if (listFSM != null)
        {
            listFSM.SendEvent("Refresh");
        }
    }

    public override void ToggleFsm(bool val)
    {
        if (mainFSM != null)
        {
            mainFSM.enabled = val;
        }
        if (listFSM != null)
        {
            listFSM.enabled = val;
        }
    }

    #endregion

    #region Private methods

    /// <summary>
    /// One preview card per item, with its name and its local preview picture.
    /// </summary>
    private List<UnlockItemPreviewElement> BuildPreviewList(List<StoreItem> items)
    {
        List<UnlockItemPreviewElement> previewElements = new List<UnlockItemPreviewElement>();

        for (int i = 0; i < items.Count; i++)
        {
            StoreItem currentItem = items[i];
            if (currentItem != null)
            {
                UnlockItemPreviewElement previewElement = new UnlockItemPreviewElement();
                previewElement.ItemName = currentItem.ItemName;

                if (!string.IsNullOrEmpty(currentItem.DisplayLocalItemPath))
                {
                    Texture previewTexture = Resources.Load(currentItem.DisplayLocalItemPath.GetResourcesRelativePath()) as Texture;
                    if (previewTexture != null)
                    {
                        previewElement.PreviewTexture = previewTexture;
                    }
                }

                previewElements.Add(previewElement);
            }
        }

        return previewElements;
    }

    #endregion

    #region Unity methods

    private void Awake()
    {
        Quavarel.RegisterSingleton<UnlockedItemsNotificatorIntegration>(this);
    }

    protected override void Start()
    {
        base.Start();

        // Update (the back key) stays off until the preview opens.
        enabled = false;
    }

    protected override void OnDestroy()
    {
        isLevelupPreview = false;
        catalogController = null;
        profileManager = null;
        Quavarel.UnregisterSingleton<UnlockedItemsNotificatorIntegration>();
        base.OnDestroy();
    }

    #endregion
}
