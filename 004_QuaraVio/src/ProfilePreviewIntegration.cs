/*
 * Exposes four string variables of the profile preview FSM as C# properties, so other code can
 * read or write the device name, both currency amounts and the cup count. Start fetches each
 * variable eagerly. Each property also fetches its own variable on first use if it is still null,
 * so access before Start works as long as profilePreviewFSM is assigned.
 */
using HutongGames.PlayMaker;
using UnityEngine;

public class ProfilePreviewIntegration : MonoBehaviour
{

    #region public properties

    /// <summary>
    /// Every property follows this pattern: look up the FsmString by its constant name once, cache
    /// it, then read or write its Value directly.
    /// </summary>
    public string DeviceName
    {
        get
        {
            if (deviceNameVariable == null)
            {
                deviceNameVariable = profilePreviewFSM.FsmVariables.GetFsmString(deviceNameVariableName);
            }
            return deviceNameVariable.Value;
        }
        set
        {
            if (deviceNameVariable == null)
            {
                deviceNameVariable = profilePreviewFSM.FsmVariables.GetFsmString(deviceNameVariableName);
            }
            deviceNameVariable.Value = value;
        }
    }

    /// <summary>
    /// Amounts travel as strings, so callers format numbers themselves; passing 1500.ToString(),
    /// for example, stores "1500".
    /// </summary>
    public string SoftCurrencyQuantity
    {
        get
        {
            if (softCurrencyQuantityVariable == null)
            {
                softCurrencyQuantityVariable = profilePreviewFSM.FsmVariables.GetFsmString(softCurrencyQuantityVariableName);
            }
            return softCurrencyQuantityVariable.Value;
        }
        set
        {
            if (softCurrencyQuantityVariable == null)
            {
                softCurrencyQuantityVariable = profilePreviewFSM.FsmVariables.GetFsmString(softCurrencyQuantityVariableName);
            }
            softCurrencyQuantityVariable.Value = value;
        }

    }

    public string HardCurrencyQuantity
    {
        get
        {
            if (hardCurrencyQuantityVariable == null)
            {
                hardCurrencyQuantityVariable = profilePreviewFSM.FsmVariables.GetFsmString(hardCurrencyQuantityVariableName);
            }
            return hardCurrencyQuantityVariable.Value;
        }
        set
        {
            if (hardCurrencyQuantityVariable == null)
            {
                hardCurrencyQuantityVariable = profilePreviewFSM.FsmVariables.GetFsmString(hardCurrencyQuantityVariableName);
            }
            hardCurrencyQuantityVariable.Value = value;
        }
    }

    /// <summary>
    /// Backed by the FSM variable named CupsQuantity, not CupsWon.
    /// </summary>
    public string CupsWon
    {
        get
        {
            if (cupsQuantityVariable == null)
            {
                cupsQuantityVariable = profilePreviewFSM.FsmVariables.GetFsmString(cupsQuantityVariableName);
            }
            return cupsQuantityVariable.Value;
        }
        set
        {
            if (cupsQuantityVariable == null)
            {
                cupsQuantityVariable = profilePreviewFSM.FsmVariables.GetFsmString(cupsQuantityVariableName);
            }
            cupsQuantityVariable.Value = value;
        }

    }

    #endregion

    #region unity methods
    void Start()
    {
        // Reassigns all four cache fields, even if a property already filled them.
        deviceNameVariable = profilePreviewFSM.FsmVariables.GetFsmString(deviceNameVariableName);
        softCurrencyQuantityVariable = profilePreviewFSM.FsmVariables.GetFsmString(softCurrencyQuantityVariableName);
        hardCurrencyQuantityVariable= profilePreviewFSM.FsmVariables.GetFsmString(hardCurrencyQuantityVariableName);
        cupsQuantityVariable = profilePreviewFSM.FsmVariables.GetFsmString(cupsQuantityVariableName);
    }
    #endregion



    #region public fields
    /// <summary>
    /// Must be assigned in the Inspector; every property and Start dereference it without a null
    /// check.
    /// </summary>
    public PlayMakerFSM profilePreviewFSM;
    #endregion
    #region private static

    /// <summary>
    /// These strings must match variable names declared in profilePreviewFSM.
    /// </summary>
    private const string deviceNameVariableName = "DeviceName";
    private const string softCurrencyQuantityVariableName = "SoftCurrencyQuantity";
    private const string hardCurrencyQuantityVariableName = "HardCurrencyQuantity";
    private const string cupsQuantityVariableName = "CupsQuantity";

    #endregion

    #region cachedVariables

    /// <summary>
    /// Cached lookups; they are null until Start or the first property access.
    /// </summary>
    private FsmString deviceNameVariable;
    private FsmString softCurrencyQuantityVariable;
    private FsmString hardCurrencyQuantityVariable;
    private FsmString cupsQuantityVariable;
    #endregion

}
