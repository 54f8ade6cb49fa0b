/*
 * Keeps a list of race result items that PopulateList takes from the game HUD view model's
 * singleton.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using QuaraVio.NitroChimpWT;

public class RacePositionListUI : MonoBehaviour
{
    #region Private Fields

    GameHudViewModel gameHudViewModel;

    #endregion Private Fields

    #region Public Fields

    public List<RaceResultItem> raceResultsList = new List<RaceResultItem>();

    #endregion Public Fields

    #region Properties

    public GameHudViewModel GameHudViewModel
    {
        get
        {
            return GameHudViewModel.Instance;
        }
    }

    #endregion Properties

    #region Functions

    /// <summary>
    /// After this runs, the field refers to the same list object as the view model's raceResults.
    /// Later changes made through either one are therefore seen by both.
    /// </summary>
    public void PopulateList()
    {
        if (GameHudViewModel != null)
        {
            raceResultsList = GameHudViewModel.raceResults;
        }
    }

    void Start()
    {
    }

    void Update()
    {
    }

    #endregion Unitys Functions

}
