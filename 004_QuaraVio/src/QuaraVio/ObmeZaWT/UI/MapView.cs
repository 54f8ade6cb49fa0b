/*
 * Map screen that exposes itself through a static Instance and a Quavarel singleton from Awake
 * until OnDestroy, and routes map buttons to other panels. The settings, username, tutorial and
 * mentor views are resolved lazily and cached, while the tournament selection and mission
 * controller are looked up on every access. Web pages open in an inline web view sized from the
 * screen, followed by the tutorial panel. Tournaments and achievements are opened by broadcasting
 * PlayMaker events, and RefreshAchievementsLabel counts claimable mission rewards to drive the
 * badge.
 */
using QuaraVio.Core;
using QuaraVio.Contracts;
using QuaraVio.ObmeZaWT;
using UnityEngine;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWT.UI;
namespace QuaraVio.ObmeZaWT.UI
{
    [AddComponentMenu("ObmeZaWT/UI/Map View")]
    public class MapView : BaseView
    {
        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so Instance is null before this view wakes and
        /// after it is destroyed.
        /// </summary>
        private static MapView instance;

        public GameObject achievementBadgeObject;

        public TMPro.TextMeshProUGUI achievementsBadge;

        public static MapView Instance
        {
            get
            {
                return instance;
            }
        }

        private SettingsView settingsView;

        private TutorialView tutorialView;

        private MentorStudentView mentorStudentView;

        private SpecialTournamentSelectionIntegration tournamentSelection;

        private MissionController missionController;

        private UsernameView usernameView;

        public SettingsView SettingsView
        {
            get
            {
                if (settingsView == null && Quavarel.CanResolve<SettingsView>())
                {
                    settingsView = Quavarel.Resolve<SettingsView>();
                }

                return settingsView;
            }
        }

        public MentorStudentView MentorStudentView
        {
            get
            {
                if (mentorStudentView == null && Quavarel.CanResolve<MentorStudentView>())
                {
                    mentorStudentView = Quavarel.Resolve<MentorStudentView>();
                }

                return mentorStudentView;
            }
        }

        public TutorialView TutorialView
        {
            get
            {
                if (tutorialView == null && Quavarel.CanResolve<TutorialView>())
                {
                    tutorialView = Quavarel.Resolve<TutorialView>();
                }

                return tutorialView;
            }
        }

        public UsernameView UsernameView
        {
            get
            {
                if (usernameView == null && Quavarel.CanResolve<UsernameView>())
                {
                    usernameView = Quavarel.Resolve<UsernameView>();
                }

                return usernameView;
            }
        }

        /// <summary>
        /// Unlike the cached views, this is looked up again on every read and becomes null as soon
        /// as it can no longer be resolved.
        /// </summary>
        public SpecialTournamentSelectionIntegration TournamentSelection
        {
            get
            {
                if (Quavarel.CanResolve<SpecialTournamentSelectionIntegration>())
                {
                    tournamentSelection = Quavarel.Resolve<SpecialTournamentSelectionIntegration>();
                }
                else
                {
                    tournamentSelection = null;
                }

                return tournamentSelection;
            }
        }


        /// <summary>
        /// Looked up again on every read like TournamentSelection, so RefreshAchievementsLabel
        /// always sees the currently registered controller.
        /// </summary>
        public MissionController MissionControllerInstance
        {
            get
            {
                if (Quavarel.CanResolve<MissionController>())
                {
                    missionController = Quavarel.Resolve<MissionController>();

                }
                else
                {
                    missionController = null;

                }

                return missionController;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // The static reference and the Quavarel singleton are both set here; only the static
            // one is cleared in OnDestroy.
            instance = this;
            Quavarel.RegisterSingleton(this);
        }

        protected void Start()
        {
            // Binding waits until Start, by which time Awake has run on the scene objects loaded
            // with this view.
            Bind();
        }

        protected override void OnDestroy()
        {
            instance = null;
            base.OnDestroy();
        }




        public void ShowTutorial()
        {
            string tutorialURL = Quavarel.Language.Get("TUTORIAL_URL", "Tutorial");

            //Trim off the four-character prefix on the front
            tutorialURL = tutorialURL != null && tutorialURL.Length > 4 ? tutorialURL.Remove(0, 4) : string.Empty;

            // A null text, or one of four characters or fewer, ends up empty here and falls back
            // to the default page.
            if (string.IsNullOrEmpty(tutorialURL))
            {
                tutorialURL = "http://www.game.example/tutorial/index.html";
            }

            ShowWebView(tutorialURL);
        }

        public void ShowFeedback()
        {
            ShowWebView("https://es.surveymonkey.com/r/YOUR_SURVEY_ID");
        }

        public void ShowMentorStudentUI()
        {
            if (MentorStudentView != null)
            {
                MentorStudentView.ShowUI();
            }
        }

        public bool UpdateIsMentor()
        {
            return MentorStudentView != null && MentorStudentView.UserIsMentor;
        }

        public void ShowWebView(string url)
        {
            // Pixel sizes are divided by dpi to get inches and then scaled by fixed factors; for
            // example, a 1080-pixel-wide screen at 360 dpi is 3 inches, giving closeCount 21 and
            // finalCount 401.
            int closeCount = (int)(Screen.width / Screen.dpi * 7.0134f);
            int finalCount = (int)(Screen.width / Screen.dpi * 133.8f);

            int heightCount = (int)(Screen.height / Screen.dpi * 123.03f);

            Prime31.EtceteraAndroid.inlineWebViewShow(url, closeCount, closeCount, finalCount, heightCount);

            // The tutorial panel is shown after every web view, whichever page was opened.
            TutorialView.ShowPanel();
        }

        public void ShowSettings()
        {
            SettingsView.ShowPanel();
        }

        public void ShowUsername()
        {
            UsernameView.ShowPanel();
        }

        public void ShowSpecialTournaments()
        {
            // The softkey state is switched before LoadSpecialTournament is broadcast to every
            // PlayMaker FSM.
            AndroidSoftkeyController.State = AndroidSoftkeyController.UIState.SuperRaces;
            PlayMakerFSM.BroadcastEvent("LoadSpecialTournament");
        }

        public void ShowAchivments()
        {
            PlayMakerFSM.BroadcastEvent("LoadAchivmentsPanel");

        }

        /// <summary>
        /// ContextMenu lets this run from the component's menu in the Unity editor as well as from
        /// code.
        /// </summary>
        [ContextMenu("RefreshAchievementsLabel")]
        public void RefreshAchievementsLabel()
        {
            // Counts missions that are complete, have a reward and have not been claimed, across
            // every achievement; for example, achievements holding 1 and 2 such missions give 3.
            int claimCount = 0;
            for (int i = 0; i < this.MissionControllerInstance.achievementInstances.Count; i++)
            {
                Achievement achievement = this.MissionControllerInstance.achievementInstances[i];

                for (int j = 0; j < achievement.MissionList.Count; j++)
                {
                    Mission mission = achievement.MissionList[j];

                    if (mission.reward != null && mission.IsComplete && !mission.reward.RewardClaimed) claimCount++;

                }

            }

            // Any positive count shows the badge with that number, and zero hides it.
            if (claimCount > 0)
            {
                achievementBadgeObject.SetActive(true);
                achievementsBadge.text = claimCount.ToString();
            }
            else
            {
                achievementBadgeObject.SetActive(false);
            }
        }
    }
}
