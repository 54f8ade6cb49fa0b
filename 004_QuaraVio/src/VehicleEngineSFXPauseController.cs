/*
 * Sets a vehicle's DynamicAudioProcessor master volume in response to MasterMuteSFXEvent. Only
 * components flagged isSoundFx subscribe, in Awake, and unsubscribe, in OnDestroy. Volume becomes
 * 1 only when the player's sound-effects setting is on and the event is an unmute. Otherwise it
 * drops to a near-zero value.
 */
using UnityEngine;

using QuaraVio.DynamicAudio;
using QuaraVio.Core;
using QuaraVio.Core.Audio.Events;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Model;

public class VehicleEngineSFXPauseController : MonoBehaviour 
{
	[SerializeField]
	DynamicAudioProcessor audioProcessor;
	
	public bool isSoundFx;
	public bool ignoreMuteSFXOnPause = false;
	
	ProfileManager profileManager;

	protected ProfileManager ProfileManager
    {
        get 
        {
            // The manager is resolved lazily and cached once found. It stays null while Quavarel
            // cannot resolve a ProfileManager.
            if(profileManager == null && Quavarel.CanResolve<ProfileManager>())
            {
                profileManager = Quavarel.Resolve<ProfileManager>();
            }
            
            return profileManager;
        }
    }

    /// <summary>
    /// Quick reference to the player profile.
    /// </summary>
    public GameSettings GameSettings
    {
        // This needs a resolvable ProfileManager and a current profile, since neither is checked
        // here.
        get { return ProfileManager.CurrentPlayerProfile.Settings; }
    }
	
	void Awake()
	{
		if(isSoundFx)
		{
			Quavarel.EventAggregator.GetEvent<MasterMuteSFXEvent>().Subscribe(MasterMuteSFX);
		}
	}

    void OnDestroy ()
    {
        if(isSoundFx)
		{
			Quavarel.EventAggregator.GetEvent<MasterMuteSFXEvent>().Unsubscribe(MasterMuteSFX);
		}
    }
	
	void MasterMuteSFX (bool isMute)
	{
		if(GameSettings != null && audioProcessor != null)
		{
			if(GameSettings.EnableSoundFx)
    	   	{
				if(!isMute)
				{
					audioProcessor.masterVolume = 1f;
				}
				else
				{
					audioProcessor.masterVolume = 0.00001f;
				}
    	   	}
			else
			{
				// With sound effects disabled in settings, even an unmute event keeps the engine
				// near silent.
				audioProcessor.masterVolume = 0.00001f;
			}
		}
	}
}
