using QuaraVio.Core;
using QuaraVio.Core.Audio;
using QuaraVio.Core.Effects;
using QuaraVio.NitroChimpWTCore.Events;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
    /// <summary>
    /// Controlador de lógica que controla los efectos de la meta de llegada.
    /// </summary>
    [AddComponentMenu("NitroChimpWT/Logic/ Race Finish Effects")]
    public class RaceFinishLineEffectsController : BaseBehaviour
    {
        #region Serialized Private Members

        /// <summary>
        /// El audio manager para la meta de llegada
        /// </summary>
        [SerializeField]
        private AudioManager finishLineAudioManager;

        /// <summary>
        /// los efectos visuales de la meta de llegada
        /// </summary>
        [SerializeField]
        private VisualEffectBase[] finishLineVisualEffects;

        #endregion

        #region Private Members

        /// <summary>
        /// indica si la carrera inició
        /// </summary>
        private bool raceStarted;

        #endregion

        #region Unity Event Functions

        /// <summary>
        /// Start is called before the first frame update.
        /// </summary>
        protected override void Start()
        {
            // Call base method
            base.Start();

            // Subscriptions are made in Start and released in OnDestroy; any new event handler
            // added here needs a matching Unsubscribe there.
            Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Subscribe(OnRaceStarted);
            Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Subscribe(PlayFinishRaceEffects);
            Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(RestartEffects);
        }

        /// <summary>
        /// Metodo que se llama al destruirse el objeto
        /// </summary>
        protected override void OnDestroy()
        {
            // Liberar los eventos
            if (!IsDisposed)
            {
                // Unsubscribing only when not disposed avoids touching the aggregator twice if
                // disposal already ran; base.OnDestroy runs last so the object is still usable
                // here.
                Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Unsubscribe(OnRaceStarted);
                Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(PlayFinishRaceEffects);
                Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(RestartEffects);
            }

            base.OnDestroy();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Evento lanzado cuando la carrera dio inicio
        /// </summary>
        private void OnRaceStarted()
        {
            raceStarted = true;
        }

        /// <summary>
        /// Evento lanzado cuando termina la ronda
        /// </summary>
        /// <param name="args"></param>
        private void PlayFinishRaceEffects(RaceFinishedEventArguments args)
        {
            // Finish effects play only after a start event, so a finish raised before the race
            // began or after a restart stays silent.
            if (raceStarted)
            {
                // reproducir los efectos de audio
                if (finishLineAudioManager != null)
                {
                    finishLineAudioManager.PlayAllClips();
                }

                // reproducir los efectos visuales
                for (int index = 0; index < finishLineVisualEffects.Length; index++)
                {
                    // The array is iterated without a null check, so it must be assigned (possibly
                    // empty) in the inspector, and no entry may be null.
                    finishLineVisualEffects[index].PlayIntro();
                }
            }
        }

        /// <summary>
        /// Metodo que reinicia los efectos en la meta de llegada
        /// </summary>
        private void RestartEffects()
        {
            // Clearing the flag first means a finish event arriving before the next start will not
            // replay effects.
            raceStarted = false;

            // detener los efectos de audio
            if (finishLineAudioManager != null)
            {
                finishLineAudioManager.StopAllClips();
            }

            // detener los efectos visuales
            for (int index = 0; index < finishLineVisualEffects.Length; index++)
            {
                finishLineVisualEffects[index].StopEffect();
            }
        }

        #endregion
    }
}
