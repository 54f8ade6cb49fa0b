using QuaraVio.Core;
using QuaraVio.NitroChimpWT.UI.Store.ViewModels;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

public class VehicleParameterLevelView : QuaraVio.NitroChimpWT.UI.BaseView
{
    #region Properties

    /// <summary>
    /// Gets the current parameter level
    /// </summary>
    /// <value>The current parameter level.</value>
    public int CurrentParameterLevel
    {
        get
        {
            int returnValue = 0;

            if (Parameter != null)
            {
                // A parameter never shows below its starting level; with ParameterLevel 0 and
                // InitialLevel 2 this returns 2, so two bars light up. Returns 0 when no parameter
                // is resolved.
                returnValue = (Parameter.ParameterLevel >= Parameter.InitialLevel) ? Parameter.ParameterLevel : Parameter.InitialLevel;
            }

            return returnValue;
        }
    }

    /// <summary>
    /// Gets the vehicle to evaluate
    /// </summary>
    /// <value>The vehicle to evaluate.</value>
    public virtual MotorcyleBaseDefinition MotorcycleToUse
    {
        get
        {
            MotorcyleBaseDefinition motorcycle = null;

            if (StoreViewModel != null && StoreViewModel.PlayerSelectedVehicle != null)
            {
                motorcycle = StoreViewModel.PlayerSelectedVehicle;
            }

            return motorcycle;
        }
    }

    /// <summary>
    /// Gets the assigned parameter
    /// </summary>
    /// <value>The parameter.</value>
    public VehicleParameter Parameter
    {
        get
        {
            // The parameter is resolved once and cached. A later change of the selected vehicle is
            // not picked up until the field is cleared, which only happens in OnDestroy.
            if (parameter == null && MotorcycleToUse != null && MotorcycleToUse.VehicleParameters != null)
            {
                // VehicleParameterType.None and any other unlisted value leave the parameter null,
                // so the bars, price and buy button all stay empty.
                switch (parameterType)
                {
                    case VehicleParameterType.Acceleration:
                        parameter = MotorcycleToUse.AccelerationParameter;
                        break;

                    case VehicleParameterType.Turbo:
                        parameter = MotorcycleToUse.TurboParameter;
                        break;

                    case VehicleParameterType.Handling:
                        parameter = MotorcycleToUse.HandlingParameter;
                        break;

                    case VehicleParameterType.Speed:
                        parameter = MotorcycleToUse.SpeedParameter;
                        break;
                }
            }

            return parameter;
        }
    }

    /// <summary>
    /// Gets the parameter upgrade price
    /// </summary>
    /// <value>The parameter upgrade price.</value>
    public float ParameterUpgradePrice
    {
        get
        {
            float price = 0f;

            if (Parameter != null)
            {
                // When no parameter is resolved the price is 0, which the UI cannot tell apart
                // from a free upgrade.
                price = Parameter.NextUpgradeCost;
            }

            return price;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="VehicleParameterLevelView"/> parameter level max.
    /// </summary>
    /// <value><c>true</c> if parameter level max; otherwise, <c>false</c>.</value>
    public bool ParameterLevelMaxed
    {
        get
        {
            bool result = false;

            if (Parameter != null)
            {
                // Uses the raw ParameterLevel rather than CurrentParameterLevel, so the
                // InitialLevel floor plays no part in deciding whether the stat is maxed.
                result = Parameter.ParameterLevel >= Parameter.MaxLevel;
            }

            return result;
        }
    }

    /// <summary>
    /// Gets the store view model.
    /// </summary>
    /// <value>The store view model.</value>
    public StoreViewModel StoreViewModel
    {
        get
        {
            // The view model is resolved lazily and cached. While it is unregistered this returns
            // null and every dependent property falls back to its default.
            if (storeViewModel == null && Quavarel.CanResolve<StoreViewModel>())
            {
                storeViewModel = Quavarel.Resolve<StoreViewModel>();
            }

            return storeViewModel;
        }
    }

    /// <summary>
    /// Gets or sets the selected parameter to upgrade.
    /// </summary>
    /// <value>The selected parameter to upgrade.</value>
    public VehicleParameterType SelectedParameterToUpgrade
    {
        get
        {
            VehicleParameterType result = VehicleParameterType.None;

            if (StoreViewModel != null)
            {
                result = StoreViewModel.SelectedParameterToUpgrade;
            }

            return result;
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Purchases the upgrade.
    /// </summary>
    public void PurchaseUpgrade()
    {
        if (StoreViewModel != null && Parameter != null)
        {
            // The caller checks Parameter but not MotorcycleToUse. Parameter can only be non-null
            // once a vehicle was present, but the vehicle is read again here.
            StoreViewModel.BuyParameterUpgrade(Parameter, MotorcycleToUse.Name, (actionResult) =>
                {
                    // The mesh check and bar refresh run only on a successful purchase, so a
                    // failed purchase leaves the bars and price unchanged.
                    if (actionResult)
                    {
                        StoreViewModel.CheckPartMeshUpgrade();
                        RefreshParameterLevel();
                    }
                });
        }
    }

    /// <summary>
    /// Enables the parameter upgrade.
    /// </summary>
    public void EnableParameterUpgrade()
    {
        if (StoreViewModel != null)
        {
            // This only records which stat is selected. Nothing is bought until PurchaseUpgrade
            // runs.
            StoreViewModel.SelectedParameterToUpgrade = parameterType;
        }
        else
        {
            Quavarel.LogWarning("Omega: Can't set vehicleParameter");
        }
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        if (levelBarBaseObject != null)
        {
            levelBarFrameSprite = levelBarBaseObject.GetComponent<SpriteRoot>();

            if (levelBarFrameSprite != null)
            {
                // The bar spacing is three quarters of the frame sprite width; a 100-unit frame
                // places bars 75 units apart. spriteWidthFactor is not used here. If OnEnable
                // builds the bars before Start runs, the same width is computed there first.
                spriteWidth = levelBarFrameSprite.width * 0.75f;
            }
            else
            {
                Quavarel.LogWarning("VehicleParameterLevelController: No valid sprite to instantiate");
            }
        }

        NotifyPropertyChanged();

        Bind();
    }

    /// <summary>
    /// Raises the enable event.
    /// </summary>
    void OnEnable()
    {
        // Bars are built only the first time the view is enabled. Later enables reuse the existing
        // array and do not refresh the displayed level.
        if (levelSpritesGameObjects == null || levelSpritesGameObjects.Length == 0)
        {
            InstantiateParameterLevelBars();

            RefreshParameterLevel();
        }
    }

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    private void OnDestroy()
    {
        // References are released only when not already disposed, so a second teardown does not
        // repeat the work.
        if (!IsDisposed)
        {
            storeViewModel = null;
            levelBarFrameSprite = null;
            levelSpritesGameObjects = null;
            parameter = null;
        }

        base.OnDestroy();
    }

    /// <summary>
    /// Refreshes the parameter level.
    /// </summary>
    void RefreshParameterLevel()
    {
        if (levelSpritesGameObjects == null || levelSpritesGameObjects.Length == 0)
        {
            InstantiateParameterLevelBars();
        }

        // Bars with index below the current level are lit. At level 3, bars 0, 1 and 2 are active.
        for (int i = 0; i < levelSpritesGameObjects.Length; i++)
        {
            if (levelSpritesGameObjects[i] != null)
            {
                levelSpritesGameObjects[i].SetActive(i < CurrentParameterLevel);
            }
        }

        // Notifies bindings so the price label re-reads the new next-upgrade cost after a
        // purchase.
        OnPropertyChanged("ParameterUpgradePrice");

        if (purchaseUpgradeButtonGameObject != null)
        {
            purchaseUpgradeButtonGameObject.SetActive(!ParameterLevelMaxed);
        }

        if (maxLevelIconGameObject != null)
        {
            maxLevelIconGameObject.SetActive(ParameterLevelMaxed);
        }
    }

    /// <summary>
    /// Instantiates the parameter level bars
    /// </summary>
    private void InstantiateParameterLevelBars()
    {
        if (StoreViewModel == null || Parameter == null)
        {
            // An empty array is stored when no parameter is available. Because callers test Length
            // == 0, the build is retried on the next refresh instead of being skipped forever.
            levelSpritesGameObjects = new GameObject[0];

            return;
        }

        int maxParameterLevel = Parameter.MaxLevel;

        if (levelSpritesGameObjects == null || levelSpritesGameObjects.Length == 0)
        {
            // The array is sized to MaxLevel only the first time; later MaxLevel changes do not
            // resize it.
            levelSpritesGameObjects = new GameObject[maxParameterLevel];
        }

        if (levelBarBaseObject != null)
        {
            GameObject levelBarGameObject = null;

            if (levelBarFrameSprite == null)
            {
                levelBarFrameSprite = levelBarBaseObject.GetComponent<SpriteRoot>();

                if (levelBarFrameSprite != null)
                {
                    spriteWidth = levelBarFrameSprite.width * 0.75f;
                }
            }

            for (int i = 0; i < maxParameterLevel; i++)
            {
                levelBarGameObject = (GameObject)Instantiate(levelBarBaseObject);
                levelBarGameObject.transform.position = levelBarStartPosition.position;
                // Each new bar moves the serialized start transform one spacing to the right. That
                // transform is permanently displaced, so a second build starts where the first
                // ended.
                levelBarStartPosition.transform.position = new Vector3(levelBarStartPosition.transform.position.x + spriteWidth,
                    levelBarStartPosition.transform.position.y,
                    levelBarStartPosition.transform.position.z);
                levelBarGameObject.transform.parent = this.transform;
                levelBarGameObject.transform.localScale = Vector3.one;

                // LevelHasUpgrade takes a 1-based level, while bar indices are 0-based.
                if (parameter.LevelHasUpgrade(i + 1))
                {
                    GameObject upgradeLevelGameObject = (GameObject)Instantiate(upgradeLevelIconGameObject);
                    upgradeLevelGameObject.transform.position = levelBarGameObject.transform.position;
                    upgradeLevelGameObject.transform.parent = levelBarGameObject.transform;
                    upgradeLevelGameObject.transform.localPosition = new Vector3(upgradeLevelGameObject.transform.localPosition.x + upgradeLevelIconPositionOffset.x,
                        upgradeLevelGameObject.transform.localPosition.y + upgradeLevelIconPositionOffset.y,
                        upgradeLevelGameObject.transform.localPosition.z - 0.1f);
                    upgradeLevelGameObject.transform.localScale = Vector3.one;
                }

                // The child at index 0 of the bar prefab is the fill that gets toggled, not the
                // frame itself, so the prefab must keep that child first.
                levelSpritesGameObjects[i] = levelBarGameObject.transform.GetChild(0).gameObject;
            }
        }
    }
    #endregion

    #region Fields

    /// <summary>
    /// The parameter type
    /// </summary>
    [SerializeField]
    private VehicleParameterType parameterType;

    /// <summary>
    /// The level bar base object
    /// </summary>
    [SerializeField]
    private GameObject levelBarBaseObject;

    /// <summary>
    /// The level bar start position
    /// </summary>
    [SerializeField]
    private Transform levelBarStartPosition;

    /// <summary>
    /// The sprite width factor.
    /// </summary>
    [SerializeField]
    private float spriteWidthFactor;

    /// <summary>
    /// The max level icon game object. Represents the icon displayed when the upgrade level is fully upgraded
    /// </summary>
    [SerializeField]
    private GameObject maxLevelIconGameObject;

    /// <summary>
    /// The purchase upgrade button game object. Represents a button that displays only when items level is not yet maxed
    /// </summary>
    [SerializeField]
    private GameObject purchaseUpgradeButtonGameObject;

    /// <summary>
    /// The upgrade level icon game object. Represents an icon that is displayed when an available upgrade is available and otherwise is hidden, given it's level isn't maxed already
    /// </summary>
    [SerializeField]
    private GameObject upgradeLevelIconGameObject;

    /// <summary>
    /// The upgrade level icon position offset.
    /// </summary>
    [SerializeField]
    private Vector2 upgradeLevelIconPositionOffset;
    #endregion

    #region Data Members

    /// <summary>
    /// The level sprites game objects.
    /// </summary>
    private GameObject[] levelSpritesGameObjects;

    /// <summary>
    /// The level bar frame sprite.
    /// </summary>
    private SpriteRoot levelBarFrameSprite;

    /// <summary>
    /// The store view model.
    /// </summary>
    private StoreViewModel storeViewModel;

    /// <summary>
    /// The sprite width.
    /// </summary>
    private float spriteWidth;

    /// <summary>
    /// The parameter.
    /// </summary>
    private VehicleParameter parameter;

    #endregion

}
