/*
 * Stops and restarts a vehicle's engine audio around races. The processor is stopped in Awake,
 * played on each RaceRestartEvent and stopped on RaceFinishedEvent. The static
 * ToggleGlobalEngineSFX flag gates both event responses, so while it is false, engines stay in
 * whatever state they were in.
 */
namespace QuaraVio.NitroChimpWTCore.Audio
{
    using UnityEngine;
  
    using QuaraVio.DynamicAudio;
    using QuaraVio.Core;
    using QuaraVio.NitroChimpWTCore.Events;

    public class VehicleEngineToggler : MonoBehaviour
    {
        public DynamicAudioProcessor engineAudioProcessor;

        /// <summary>
        /// The flag is static, so one assignment affects every VehicleEngineToggler instance at
        /// once.
        /// </summary>
        private static bool toggleGlobalEngineSFX = true;
        public static bool ToggleGlobalEngineSFX 
        {  
            get { return toggleGlobalEngineSFX; }
            set { toggleGlobalEngineSFX = value; } 
        }
  
        void Awake ()
        {   
            // Event handlers are subscribed only when a processor is assigned at Awake time.
            if(engineAudioProcessor != null)
            {
                // Stopping here keeps the engine silent until a RaceRestartEvent plays it.
                engineAudioProcessor.Stop();
                Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(RaceRestart);
                Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Subscribe(OnRaceFinished);
            }
        }

        void OnDestroy ()
        {
            Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(RaceRestart);
            Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(OnRaceFinished);
        }
        
        void OnRaceFinished(RaceFinishedEventArguments args)
        {
            if(ToggleGlobalEngineSFX && engineAudioProcessor != null)
            {
                engineAudioProcessor.Stop();
            }
        }

        void RaceRestart()
        {
            if(ToggleGlobalEngineSFX && engineAudioProcessor != null)
            {
                engineAudioProcessor.Play();
            }
        }
    }
}
