/*
 * Spawns test vehicles and characters through the LevelManager singleton's asynchronous prefab
 * loading and spreads them out along the x axis. Start runs LoadVehicles, which pairs each vehicle
 * asset with the first character asset's definition. In the load callback, each vehicle is moved
 * right by instantiateOffset times its index and up by instantiateOffset. LoadCharacters loads
 * each character asset with intantiateTransform and shifts it right by the same per-index spacing.
 */
using UnityEngine;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.Core;
using QuaraVio.Core.Interfaces;

public class TestCharacterLoader : MonoBehaviour
{
    #region Serialized Properties

    [SerializeField]
    private CharacterAsset[] characters;

    [SerializeField]
    private MotorcycleAsset[] vehicles;

    #endregion

    #region Private Properties

    private LevelManager levelManager;

    private Transform intantiateTransform;

    [SerializeField]
    private float instantiateOffset = 3;

    /// <summary>
    /// Fetches the singleton again whenever the cached one is null or disposed, so a replaced
    /// LevelManager is picked up.
    /// </summary>
    protected LevelManager LevelManager
    {
        get
        {
            if (levelManager == null || (levelManager != null && levelManager.IsDisposed))
            {
                levelManager = Quavarel.GetSingleton<LevelManager>();
            }

            return levelManager;
        }
    }

    #endregion

    #region Private Methods

    private void LoadCharacters()
    {
        CharacterBaseDefinition characterDefinition = null;

        for (int i = 0; i < characters.Length; i++)
        {
            // Declared inside the loop so each callback captures its own offset: with
            // instantiateOffset 3, the entry at index 2 is shifted by 6.
            float currentOffset = instantiateOffset * i;

            characterDefinition = characters[i].Definition;

            LevelManager.InstanceBasicCharacterFromPrefabPathAsync(characterDefinition, intantiateTransform, false, (characterPrefab) =>
            {
                // The shift is applied in the callback, after loading finishes, and only when the
                // loaded instance exposes a transform.
                if (characterPrefab.MyTransform != null)
                {
                    characterPrefab.MyTransform.position += Vector3.right * currentOffset;
                }
            });
        }
    }

    void Start()
    {
        // Only vehicles are loaded on Start.
        LoadVehicles();
    }

    private void LoadVehicles()
    {
        MotorcyleBaseDefinition vehicleDefinition = null;

        for (int i = 0; i < vehicles.Length; i++)
        {
            float currentOffset = instantiateOffset * i;

            vehicleDefinition = vehicles[i].Definition;

            // Every vehicle uses characters[0], so characters needs at least one entry whenever
            // vehicles is non-empty.
            LevelManager.InstanceBasicVehicleFromPrefabPathAsync(vehicleDefinition, characters[0].Definition, (characterPrefab) =>
            {
                IBasicTransformEntity entity = characterPrefab;

                if (entity.MyTransform != null)
                {
                    // Index 1 with an offset of 3 moves the vehicle by (3, 3, 0), placing it above
                    // the character row.
                    entity.MyTransform.position += new Vector3(currentOffset, instantiateOffset, 0);
                }
            });
        }
    }

    #endregion


}
