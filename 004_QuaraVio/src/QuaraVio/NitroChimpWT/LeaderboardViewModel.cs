using System.Collections.Generic;
using QuaraVio.Core;
using QuaraVio.Core.Interfaces;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces.Repository;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

namespace QuaraVio.NitroChimpWT
{
    /// <summary>
    /// The friends' leaderboard of the event the map has selected. Each LeaderboardEvent loads the
    /// event's rows for the player and the player's friends from the server, ordered best first
    /// (highest score for score events, shortest time otherwise), then each racer's picture. An
    /// answer for an event that is no longer the current one is dropped.
    /// </summary>
    [AddComponentMenu("NitroChimpWT/UI/Leaderboard View Model")]
    public class LeaderboardViewModel : BaseBehaviour
    {
        public delegate void LeaderboardLoadedHandler();

        public delegate void SocialPictureLoadedHandler(string eventId, int index, Texture picture);

        /// <summary>
        /// Raised when the rows of the current event are in RaceResults.
        /// </summary>
        public LeaderboardLoadedHandler onLeaderboardLoaded;

        /// <summary>
        /// Raised with the event id and the row index when a racer's picture has arrived.
        /// </summary>
        public SocialPictureLoadedHandler onSocialPictureLoaded;

        /// <summary>
        /// Most rows asked for, the player's own included.
        /// </summary>
        [SerializeField]
        private int limit = 10;

        private readonly List<RaceResultItem> raceResults = new List<RaceResultItem>();

        private ISocial social;
        private ILeaderboard leaderboard;

        /// <summary>
        /// Counts the loads started, so an answer to an earlier one can be told apart.
        /// </summary>
        private int loadCount;

        #region Properties

        public IList<RaceResultItem> RaceResults
        {
            get { return raceResults; }
        }

        public RaceEvent CurrentRaceEvent { get; private set; }

        /// <summary>
        /// The rows are those of a tournament (Grand Prix), which always shows scores.
        /// </summary>
        public bool IsShowingTournamentResults
        {
            get { return CurrentRaceEvent is TournamentEvent; }
        }

        /// <summary>
        /// The event ranks by score (Style Cup) rather than by time.
        /// </summary>
        public bool IsScoreBasedEvent
        {
            get { return CurrentRaceEvent != null && CurrentRaceEvent.EventType == TrackEventType.StyleCup; }
        }

        protected ISocial Social
        {
            get
            {
                if (social == null && Quavarel.CanResolve<ISocial>())
                {
                    social = Quavarel.Resolve<ISocial>();
                }

                return social;
            }
        }

        protected ILeaderboard Leaderboard
        {
            get
            {
                if (leaderboard == null && Quavarel.CanResolve<ILeaderboard>())
                {
                    leaderboard = Quavarel.Resolve<ILeaderboard>();
                }

                return leaderboard;
            }
        }

        #endregion

        #region Methods

        protected override void Awake()
        {
            base.Awake();
            NotifyPropertyChanged();
            Quavarel.EventAggregator.GetEvent<LeaderboardEvent>().Subscribe(OnLeaderboardEvent);
        }

        protected override void OnDestroy()
        {
            if (!IsDisposed)
            {
                Quavarel.EventAggregator.GetEvent<LeaderboardEvent>().Unsubscribe(OnLeaderboardEvent);
                onLeaderboardLoaded = null;
                onSocialPictureLoaded = null;
            }

            base.OnDestroy();
        }

        private void OnLeaderboardEvent(RaceEvent raceEvent)
        {
            CurrentRaceEvent = raceEvent;
            int load = ++loadCount;

            raceResults.Clear();

            if (raceEvent == null || Social == null || !Social.IsLoggedIn || Leaderboard == null)
            {
                RaiseLoaded();
                return;
            }

            string eventId = raceEvent.ProfileId;

            // The player's own row is asked for with the friends', so one place is kept for it.
            Social.GetFriendsAsync(limit - 1, friends =>
            {
                if (IsDisposed || load != loadCount)
                {
                    return;
                }

                List<string> facebookIds = friends != null ? new List<string>(friends) : new List<string>();
                string ownId = Social.UserId;

                if (!string.IsNullOrEmpty(ownId) && !facebookIds.Contains(ownId))
                {
                    facebookIds.Add(ownId);
                }

                Leaderboard.GetLeaderboardsAsync(eventId, raceEvent.EventType, facebookIds, limit, items =>
                {
                    if (IsDisposed || load != loadCount)
                    {
                        return;
                    }

                    FillResults(items, ownId);
                    RaiseLoaded();
                    LoadPictures(eventId, load);
                });
            });
        }

        private void FillResults(List<LeaderboardItem> items, string ownId)
        {
            raceResults.Clear();

            if (items == null)
            {
                return;
            }

            List<LeaderboardItem> ordered = new List<LeaderboardItem>();

            for (int i = 0; i < items.Count; i++)
            {
                if (items[i] != null)
                {
                    ordered.Add(items[i]);
                }
            }

            bool byScore = IsScoreBasedEvent || IsShowingTournamentResults;

            ordered.Sort((a, b) => byScore ? ReadScore(b.TotalScore).CompareTo(ReadScore(a.TotalScore)) : CompareTimes(a.TotalTimeTicks, b.TotalTimeTicks));

            for (int i = 0; i < ordered.Count; i++)
            {
                LeaderboardItem item = ordered[i];

                raceResults.Add(new RaceResultItem
                {
                    Index = i,
                    RacePosition = i + 1,
                    ID = item.RowKey,
                    RacerId = item.RowKey,
                    RacerName = item.RacerName,
                    TotalScore = item.TotalScore,
                    TotalTime = item.TotalTime,
                    FinishedRace = true,
                    IsTournamentResult = IsShowingTournamentResults,
                    IsPlayerVehicle = !string.IsNullOrEmpty(ownId) && item.RowKey == ownId
                });
            }
        }

        private void LoadPictures(string eventId, int load)
        {
            for (int i = 0; i < raceResults.Count; i++)
            {
                int index = i;
                RaceResultItem item = raceResults[i];

                if (string.IsNullOrEmpty(item.RacerId))
                {
                    continue;
                }

                Social.GetPictureFriendAsync(item.RacerId, picture =>
                {
                    // A picture for rows that have since been replaced is dropped.
                    if (IsDisposed || load != loadCount || picture == null || index >= raceResults.Count || raceResults[index] != item)
                    {
                        return;
                    }

                    item.SocialSnapShot = picture;
                    OnPropertyChanged("RaceResults");

                    if (onSocialPictureLoaded != null)
                    {
                        onSocialPictureLoaded(eventId, index, picture);
                    }
                });
            }
        }

        private void RaiseLoaded()
        {
            OnPropertyChanged("RaceResults");

            if (onLeaderboardLoaded != null)
            {
                onLeaderboardLoaded();
            }
        }

        /// <summary>
        /// A score as a number, whatever digit grouping it was written with; no digits read as 0.
        /// </summary>
        private static long ReadScore(string score)
        {
            long value = 0;

            if (!string.IsNullOrEmpty(score))
            {
                for (int i = 0; i < score.Length; i++)
                {
                    if (char.IsDigit(score[i]))
                    {
                        value = value * 10 + (score[i] - '0');
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Shorter times first; a row with no time (0) goes last.
        /// </summary>
        private static int CompareTimes(long a, long b)
        {
            if (a == b)
            {
                return 0;
            }

            if (a <= 0)
            {
                return 1;
            }

            if (b <= 0)
            {
                return -1;
            }

            return a.CompareTo(b);
        }

        #endregion
    }
}
