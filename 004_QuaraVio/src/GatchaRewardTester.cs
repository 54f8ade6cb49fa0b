/*
 * Editor context-menu harness for gatcha rewards. One action draws an item from a balance-data
 * table by id, with a probability value, through GatchaRewardController. The other delivers either
 * that drawn item or the inspector-assigned item, depending on useRandomNumber.
 */
using UnityEngine;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Model;

/// <summary>
/// Tests gatchas respoinsabilities
/// </summary>
public class GatchaRewardTester : MonoBehaviour
{

    #region Inspector Fields 

    [SerializeField]
    private GatchaTableItem item;

    [SerializeField]
    private GatchaRewardController controller;

    [SerializeField]
    private bool useRandomNumber;

    /// <summary>
    /// Passed unchanged to RetrieveGatchaItem.
    /// </summary>
    [SerializeField]
    private float probability = 0f;


    [SerializeField]
    private string tableId;

    #endregion


    #region Dependency propierties
    /// <summary>
    /// An inspector-assigned controller is used as is. Otherwise one is resolved from C2gs,
    /// retrying on each read while none is registered.
    /// </summary>
    public GatchaRewardController Controller
    {
        get 
        {
            if(controller == null && C2gs.CanResolve<GatchaRewardController>())
            {
                controller = C2gs.Resolve<GatchaRewardController>();
            }
            return controller;
        }
    }
    #endregion

    /// <summary>
    /// Holds the last drawn item; RewardItem uses it when useRandomNumber is set.
    /// </summary>
    private GatchaTableItem randomItem;

    #region Context Menus

    [ContextMenu("Retrieve item")]
    void RetrieveGatchaItem()
    {
        // The error below covers a missing controller or manual mode. An unknown tableId returns
        // null and nothing is logged.
        if(Controller != null && useRandomNumber)
        {
            var table = GlobalBalanceDataManager.RetrieveGatchaTableWithId(tableId);
            if(table != null)
            {
                randomItem = Controller.RetrieveGatchaItem(table, probability);
                if(randomItem == null)
                {
                    Debug.LogError("Couldn't retrieve item");
                }
                else
                {
                    Debug.Log(string.Format("Retrieved item [{0}]", randomItem));
                }
            }
        }
        else
        {
            Debug.LogError("Controller is null or control is set to manual test");
        }
    }

    [ContextMenu("Reward item")]
    void RewardItem()
    {
        if (Controller != null)
        {
            // Manual mode rewards the inspector item; random mode rewards the last item drawn by
            // RetrieveGatchaItem, which is null until a draw succeeds.
            var toReward = !useRandomNumber ? item : randomItem;

            if (toReward == null)
            {
                Debug.LogError("Invalid item");
                return;
            }

            Controller.DeliverGatchaReward(toReward, null, true);

        }
    }
    #endregion
}
