/*
 * Resolves the tournament profile repository from Quavarel on Start and draws a "Delete
 * tournament" button 180 pixels in from the right edge on every GUI pass.
 */
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Interfaces.Repository;
using UnityEngine;

public class ResetTournamentProfileTest : MonoBehaviour
{
    #region Fields

    private IRepositoryTournamentProfiles tournProfile;

    #endregion

    #region Start

    private void Start()
    {
        tournProfile = Quavarel.Resolve<IRepositoryTournamentProfiles>();
    }

    #endregion

    #region GUI

    private void OnGUI()
    {
        if (GUI.Button(new Rect(Screen.width - 180, 10, 150, 20), "Delete tournament"))
        {
            
        }
    }  

    #endregion

}
