/*
 * Inspector-driven test hooks for tournament data. The view model and the tournament manager are
 * each fetched lazily from C2gs and cached. Most public methods forward to the view model and log
 * the result with Debug.Log, so each can be triggered from an editor button or UnityEvent.
 */
using UnityEngine;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWT.TrimProfile;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore;
using System.Collections.Generic;

public class TestSpecialTournament : MonoBehaviour {

  TournamentServerViewModel serverViewModel;

  public TournamentServerViewModel ServerViewModel
  {
    get
    {
      // Resolves only when C2gs reports the type as available. Until then the field stays null and
      // each access tries again.
      if (serverViewModel == null)
      if (C2gs.CanResolve<TournamentServerViewModel>())
        serverViewModel = C2gs.Resolve<TournamentServerViewModel>();
      return serverViewModel;
    }
  }

  EndgameTournamentManager tournamentManager;

  public EndgameTournamentManager TournamentManager
  {
    get
    {
      // Uses the same lazy lookup as ServerViewModel. A null result is returned as is and is not
      // thrown.
      if (tournamentManager == null)
        if (C2gs.CanResolve<EndgameTournamentManager>())
          tournamentManager = C2gs.Resolve<EndgameTournamentManager>();
       return tournamentManager;
    }
    
  }

  public void CurrentTournamentDaily()
  {
    Debug.Log("--> Current Tournament Id: " + ServerViewModel.CurrentTournamentDaily());
  }

  public void CurrentTournamentPro()
  {
    Debug.Log("--> Current Tournament Id Pro: " + ServerViewModel.CurrentTournamentPro());
  }

  public void CurrentDailyId()
  {
    ServerViewModel.CurrentTournamentDaily();
  }

  public void LogCanGetReward()
  {
    if (ServerViewModel.CanGetRewardDaily())
      C2gs.Log("Reward true");
    else
      C2gs.Log("Reward false");
  }

  public void CounterDaily()
  {
    ServerViewModel.CounterDaily();
  }

  public void CounterPro()
  {
    ServerViewModel.CounterPro();
  }

  public void TournanemtIdActive() 
  {
    Debug.Log("--> Current Tournament Id Active: " + ServerViewModel.TournanemtIdActive());
  }

  public void TournanemtProIdActive()
  {
    Debug.Log("--> Current Tournament Pro Id Active: " + ServerViewModel.TournanemtProIdActive());
  }

  public void SaveTournIdActive(string id)
  {
    ServerViewModel.SaveTournIdActive(id);
  }

  public void SaveTournProIdActive(string id)
  {
    ServerViewModel.SaveTournProIdActive(id);
  }

  public void Reward(int reward)
  {
    ServerViewModel.Reward(reward);
  }

  public void TournamentList()
  {
    // The nested checks make sure the definitions array is read only when the manager exists and
    // has a non-empty list.
    if (TournamentManager != null)
      if (TournamentManager.BuiltTournamentDefintions != null)
        if (TournamentManager.BuiltTournamentDefintions.Length > 0)
      {
          Debug.Log("--> List length: " + TournamentManager.BuiltTournamentDefintions.Length);

          for (int i = 0; i < TournamentManager.BuiltTournamentDefintions.Length; i++)
        {
        }
      }
  }

  public void SaveScores()
  {
  }

  public void ShowScores()
  {
    // Each entry's id and score are printed, one log line per entry.
    List<TournamentTrimProfile.DataScore> dataScore = ServerViewModel.TournamentScores;

    if (dataScore.Count > 0)
    {
      for (int i = 0; i < dataScore.Count; i++)
      {
        Debug.Log("--> Id: " + dataScore[i].id + "  score: " + dataScore[i].score);
      }
    }
  }
}
