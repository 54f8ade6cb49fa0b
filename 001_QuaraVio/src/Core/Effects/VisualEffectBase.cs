/*
 * Plays a two-stage visual effect, an intro and a main effect, each built from Animation
 * components, particle systems and audio clips, with an optional camera shake. Awake builds the
 * shake payload, finds or creates AudioManagers for the clip lists and records each Animation's
 * state names. PlayIntro shifts the object, then runs PlayIntroInternal at once or through
 * Quavarel.Timer, and that method can chain into PlayEffect. StopEffect halts both stages and
 * cancels pending timer events. With UseC2Timer set, Update also steps animations and particles by
 * Quavarel.Timer.DeltaTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QuaraVio.Core.EventAggregator;
using QuaraVio.Core.EventAggregator.Events;
using QuaraVio.Core.Audio;

namespace QuaraVio.Core.Effects
{
	[AddComponentMenu("C2/Effects/Visual effect base")]
	public class VisualEffectBase : MonoBehaviour 
	{
		[SerializeField]
		private bool playEffectAutomaticallyAfterIntro = false;	
		[SerializeField]
		private float playEffectDelayAfterIntro = 0f;
		public bool PlayEffectAutomaticallyAfterIntro
		{
			get { return playEffectAutomaticallyAfterIntro; }
			set { playEffectAutomaticallyAfterIntro = value; }
		}
		public float PlayEffectDelayAfterIntro
		{
			get { return playEffectDelayAfterIntro; }
			set { playEffectDelayAfterIntro = value; }
		}

		[SerializeField]
		private float crossFadeTimeIntro = 0f;
		public float CrossFadeTimeIntro
		{
			get { return crossFadeTimeIntro; }
			set { crossFadeTimeIntro = value; }
		}
		
		[SerializeField]
		private float crossFadeTime = 0f;
		public float CrossFadeTime
		{
			get { return crossFadeTime; }
			set { crossFadeTime = value; }
		}
		
		[SerializeField]
		private bool rewindAnimation = false;
		public bool RewindAnimation
		{
			get { return rewindAnimation; }
			set { rewindAnimation = value; }
		}
		
		[SerializeField]
		private bool rewindIntroAnimations = false;
		public bool RewindIntroAnimations
		{
			get { return rewindIntroAnimations; }
			set { rewindIntroAnimations = value; }
		}
		
		
		[SerializeField]
		private bool useC2Timer = false;
		public bool UseC2Timer
		{
			get { return useC2Timer; }
			set { useC2Timer = value; }
		}
		
		#region INTRO
		[SerializeField]
		private bool isBGMSound = false;
		public bool IsBGMSound
		{
			get { return isBGMSound; }
			set { isBGMSound = value; }
		}
		
		[SerializeField]
		private Vector3 introPositionOffset;
		public Vector3 IntroPositionOffset
		{
			get { return introPositionOffset; }
			set { introPositionOffset = value; }
		}

		[SerializeField]
		private Animation[] introAnimations;
		public Animation[] IntroAnimations
		{
			get { return introAnimations; }
			set { introAnimations = value; }
		}
		
		[SerializeField]
		private ParticleSystem[] introParticleSystems;
		public ParticleSystem[] IntroParticleSystems
		{
			get { return introParticleSystems; }
			set { introParticleSystems = value; }
		}

		[SerializeField]
		private C2AudioClip[] introAudioClips;
		public C2AudioClip[] IntroAudioClips
		{
			get { return introAudioClips; }
			set { introAudioClips = value; }
		}

		[SerializeField]
		private AudioManager introAudioManager;
		public AudioManager IntroAudioManager
		{
			get 
			{ 
				if (introAudioManager == null && IntroAudioClips != null && IntroAudioClips.Length > 0)
				{
					introAudioManager = GetComponent<AudioManager>();
					Quavarel.Log("assigned IntroAudioManager");
				}
				
				return introAudioManager; 
			}
			private set { introAudioManager = value; }
		}
		
		[SerializeField]
		private string introAudioManagerIgnoreLayerName;
		public string IntroAudioManagerIgnoreLayerName
		{
			get { return introAudioManagerIgnoreLayerName; }
			set { introAudioManagerIgnoreLayerName = value; }
		}
		
		[SerializeField]
		private bool introIgnoreMuteSFXOnPause = false;
		public bool IntroIgnoreMuteSFXOnPause
		{
			get { return introIgnoreMuteSFXOnPause; }
			set { introIgnoreMuteSFXOnPause = value; }
		}
		
		#endregion
		
		#region EFFECT
		[SerializeField]
		private Animation[] animations;
		public Animation[] Animations
		{
			get { return animations; }
			set { animations = value; }
		}
		
		[SerializeField]
		private ParticleSystem[] particleSystems;
		public ParticleSystem[] ParticleSystems
		{
			get { return particleSystems; }
			set { particleSystems = value; }
		}

		[SerializeField]
		private C2AudioClip[] audioClips;
		public C2AudioClip[] AudioClips
		{
			get { return audioClips; }
			set { audioClips = value; }
		}
		
		[SerializeField]
		private AudioManager audioManager;
		public AudioManager AudioManager
		{
			get { return audioManager; }
			private set { audioManager = value; }
		}
		
		[SerializeField]
		private string audioManagerIgnoreLayerName;
		public string AudioManagerIgnoreLayerName
		{
			get { return audioManagerIgnoreLayerName; }
			set { audioManagerIgnoreLayerName = value; }
		}
		
		[SerializeField]
		private bool ignoreMuteSFXOnPause = false;
		public bool IgnoreMuteSFXOnPause
		{
			get { return ignoreMuteSFXOnPause; }
			set { ignoreMuteSFXOnPause = value; }
		}

		[SerializeField]
		private bool useCameraShake = false;
		public bool UseCameraShake
		{
			get { return useCameraShake; }
			set { useCameraShake = value; }
		}

		/// <summary>
		/// Read only when Awake builds the shake payload, so changing it later does not change the
		/// published shake.
		/// </summary>
		[SerializeField]
		private Vector3 cameraShakeEffectMagnitude = GameCameraShakeEvent.SOFT_MAGNITUDE;
		public Vector3 CameraShakeEffectMagnitude
		{
			get { return cameraShakeEffectMagnitude; }
			set { cameraShakeEffectMagnitude = value; }
		}
		[SerializeField]
		private float cameraShakeEffectTime = GameCameraShakeEvent.SOFT_SHAKE_TIME;
		public float CameraShakeEffectTime
		{
			get { return cameraShakeEffectTime; }
			set { cameraShakeEffectTime = value; }
		}

		/// <summary>
		/// Built once by CreateCameraShakeArguments. It stays null if useCameraShake was false at
		/// Awake, and then PlayEffect never publishes, even if UseCameraShake is turned on later.
		/// </summary>
		private GameCameraShakeArguments gameCameraShakeArguments;
		#endregion
		
		#region storage
		/// <summary>
		/// Holds one list of state names per introAnimations entry. Awake fills it, and it is used
		/// to pick a random state when PlayRandomAnim is set.
		/// </summary>
		private List<List<string>> introAnimationStates;	//  animationState for each animation
		private List<List<string>> animationStates;			// animationState for each animation
		
		[SerializeField]
		private string[] introAnimationsClipNames;
		public string[] IntroAnimationsClipNames
		{
			get { return introAnimationsClipNames; }
			set { introAnimationsClipNames = value; }
		}

		[SerializeField]
		private string[] animationsClipNames;
		public string[] AnimationsClipNames
		{
			get { return animationsClipNames; }
			set { animationsClipNames = value; }
		}
		
		/// <summary>
		/// Handles of pending timer events, kept so StopEffect and OnDestroy can cancel a scheduled
		/// intro or an automatic effect start.
		/// </summary>
		private TimeEvent introTimeEvent;
		private TimeEvent playEffectTimeEvent;
		/// <summary>
		/// Set by the latest PlayIntro call and read by both PlayIntroInternal and PlayEffect, so
		/// it also affects an effect started on its own later.
		/// </summary>
		private bool PlayRandomAnim { get; set; }
        /// <summary>
        /// Set in OnDestroy. Once it is true, PlayEffect does nothing and OnDestroy skips
        /// cancelling timer events.
        /// </summary>
        public bool IsDisposed { get; set; }
		#endregion
		
		#region Unity events
		[ContextMenu("Play intro")]
		public void PlayIntro()
		{
			PlayIntro(0f, false);
		}
		
		public void PlayIntro( float delay )
		{
			PlayIntro(delay, false);
		}
		
		/// <summary>
		/// The offset is applied before any delay. With delay 0.5 and a Timer present,
		/// PlayIntroInternal is scheduled and its handle kept. With delay 0 the handle is cleared
		/// and the intro plays at once.
		/// </summary>
		public void PlayIntro(float delay, bool useRandomClip)
		{
			PlayRandomAnim = useRandomClip;

			transform.Translate(introPositionOffset);
			if (delay > 0f)
			{
				if (Quavarel.Timer != null)
				{
					introTimeEvent = Quavarel.Timer.ScheduleTimeEvent(PlayIntroInternal, delay);
				}
			}
			else
			{	
				introTimeEvent = null;
				PlayIntroInternal();
			}
		}
		
		[ContextMenu("Play effect")]
		public virtual void PlayEffect()
		{
			if (!IsDisposed)
			{
				if( Animations != null )
				{
					for(int i=0; i<Animations.Length; i++)
					{
						if( Animations[i] != null && Animations[i].gameObject.activeInHierarchy)
						{
							if( string.IsNullOrEmpty(AnimationsClipNames[i]) )
							{
								if (PlayRandomAnim)
								{
									// Random.Range with int bounds excludes the upper bound, so
									// with 3 recorded states randIndex is 0, 1 or 2.
									int randIndex = UnityEngine.Random.Range(0, animationStates[i].Count);
									Animations[i].Play(animationStates[i][randIndex]);
								}
								else
								{
									Animations[i].Play();
								}
							}
							else
							{
								if (CrossFadeTime > 0f)
								{
									Animations[i].CrossFade(AnimationsClipNames[i], CrossFadeTime);
								}
								else
								{
									Animations[i].Play(AnimationsClipNames[i]);
								}
							}
						}
					}
				}
				if (ParticleSystems != null)
				{
					for(int i=0; i<ParticleSystems.Length; i++)
					{
						if (UseC2Timer)
						{
							ParticleSystems[i].Emit(60);
						}
						else
						{
							ParticleSystems[i].Play();
						}
					}
				}
				if (AudioManager != null)
				{
                    AudioManager.PlayAllClips();
				}
				// Both the flag and the payload built in Awake must be present for the shake to be
				// published.
				if (useCameraShake && gameCameraShakeArguments != null)
				{
					Quavarel.EventAggregator.GetEvent<GameCameraShakeEvent>().Publish(gameCameraShakeArguments);
				}
			}
		}

		/// <summary>
		/// Spreads Rewind, Play and Stop over three successive frames by yielding null, so each
		/// step takes effect in its own frame after the Stop that StopEffect has already issued.
		/// </summary>
		IEnumerator RewindEffect(Animation animation)
		{
			yield return null;
			animation.Rewind();
			yield return null;
			animation.Play();
			yield return null;
			animation.Stop();
		}
		
		[ContextMenu("Stop effect")]
		public virtual void StopEffect()
		{
			if( Animations != null )
			{
				for(int i=0; i<this.Animations.Length; i++)
				{
					// Only animations that report isPlaying are stopped and optionally rewound;
					// idle ones are left as they are.
					if( Animations[i] != null && Animations[i].isPlaying )
					{
						Animations[i].Stop();
						if (RewindAnimation)
						{
							StartCoroutine(RewindEffect(Animations[i]));
						}
					}
				}
			}
			
			if( ParticleSystems != null )
			{
				for(int i=0; i<this.ParticleSystems.Length; i++)
				{
					if ( ParticleSystems[i].isPlaying )
					{
						ParticleSystems[i].Stop();
					}
				}
			}
			
			if( IntroAnimations != null )
			{
				for(int i=0; i<this.IntroAnimations.Length; i++)
				{
					if( IntroAnimations[i] != null && IntroAnimations[i].isPlaying )
					{
						IntroAnimations[i].Stop();
						if (RewindIntroAnimations)
						{
							StartCoroutine(RewindEffect(IntroAnimations[i]));
						}
					}
				}
			}
			
			if( IntroParticleSystems != null )
			{
				for(int i=0; i<this.IntroParticleSystems.Length; i++)
				{
					if ( IntroParticleSystems[i].isPlaying )
					{
						IntroParticleSystems[i].Stop();
					}
				}
			}
			
			// Cancelling here keeps a scheduled automatic start from firing after the effect was
			// stopped.
			if( playEffectTimeEvent != null )
			{
                Quavarel.Timer.StopTimeEvent(playEffectTimeEvent);
                playEffectTimeEvent = null;
			}
			
			// Likewise keeps a delayed intro from starting after the stop.
			if( introTimeEvent != null )
			{
                Quavarel.Timer.StopTimeEvent(introTimeEvent);
                introTimeEvent = null;
			}
			
			// Reading IntroAudioManager can run its GetComponent fallback here.
			if (IntroAudioManager != null)
			{
                IntroAudioManager.StopAllClips();
			}
			
			if (AudioManager != null)
			{
                AudioManager.StopAllClips();
			}
		}
		
		protected virtual void PlayIntroInternal()
		{
			// When this runs from the timer, the event has already fired, so the handle is dropped
			// and StopEffect will not try to cancel it.
			if (introTimeEvent != null)
			{
				introTimeEvent = null;
			}
			
			if( IntroAnimations != null )
			{
				for(int i=0; i<IntroAnimations.Length; i++)
				{
					if( IntroAnimations[i] != null && IntroAnimations[i].gameObject.activeInHierarchy)
					{
						if( string.IsNullOrEmpty(IntroAnimationsClipNames[i]) )
						{
							if (PlayRandomAnim)
							{
								int randIndex = UnityEngine.Random.Range(0, introAnimationStates[i].Count);
								IntroAnimations[i].Play(introAnimationStates[i][randIndex]);
							}
							else
							{
								IntroAnimations[i].Play();
							}
						}
						else
						{
							if (CrossFadeTimeIntro > 0f)
							{
								IntroAnimations[i].CrossFade(IntroAnimationsClipNames[i], CrossFadeTimeIntro);
							}
							else
							{
								IntroAnimations[i].Play(IntroAnimationsClipNames[i]);
							}
						}
					}
				}
			}
			
			if( IntroParticleSystems != null )
			{
				for(int i=0; i<IntroParticleSystems.Length; i++)
				{
					if (UseC2Timer)
					{
						IntroParticleSystems[i].Emit(60);
					}
					else
					{
						IntroParticleSystems[i].Play();
					}
				}
			}
			
			if( IntroAudioManager != null )
			{
                IntroAudioManager.PlayAllClips();
			}
			
			if( PlayEffectAutomaticallyAfterIntro )
			{
				// Unlike PlayIntro, this path uses Quavarel.Timer without a null check.
				if (PlayEffectDelayAfterIntro > 0f)
				{
					// The handle is kept so StopEffect or OnDestroy can cancel the automatic start
					// while it is pending.
					playEffectTimeEvent = Quavarel.Timer.ScheduleTimeEvent(PlayEffect, PlayEffectDelayAfterIntro);
				}
				else
				{
					playEffectTimeEvent = null;
					PlayEffect();
				}
			}
		}

		protected virtual void CreateCameraShakeArguments()
		{
			if (useCameraShake)
			{
				// Takes a snapshot of the current magnitude and time into one payload object,
				// which every PlayEffect publishes unchanged.
				gameCameraShakeArguments = new GameCameraShakeArguments { EffectMagnitude = cameraShakeEffectMagnitude, 
					EffectTime = cameraShakeEffectTime };
			}
		}

		/// <summary>
		/// All three steps read serialized settings, so they reflect the Inspector values as they
		/// are at Awake.
		/// </summary>
		protected virtual void Awake()
		{
			CreateCameraShakeArguments();
			CreateAudioManagers();
			UpdateAnimationStatesCollections();
		}

		protected virtual void Reset()
		{
			// The editor Reset callback fills both the main and the intro arrays with every
			// Animation and ParticleSystem under this object, inactive ones included. It sizes
			// both clip-name arrays to match, leaving every entry null.
			Animations = GetComponentsInChildren<Animation>(true);
			ParticleSystems = GetComponentsInChildren<ParticleSystem>(true);

			IntroAnimations = GetComponentsInChildren<Animation>(true);
			IntroParticleSystems = GetComponentsInChildren<ParticleSystem>(true);

			AnimationsClipNames = new string[Animations.Length];
			IntroAnimationsClipNames = new string[IntroAnimations.Length];
		}
		
		/// <summary>
		/// Adds one list per Animation, including an empty list for a null entry, so indices stay
		/// aligned with the component arrays. Awake calls it once, so the lists are filled a single
		/// time.
		/// </summary>
		void UpdateAnimationStatesCollections()
		{
			if( IntroAnimations != null )
			{
				if (introAnimationStates == null)
				{
					introAnimationStates = new List<List<string>>();
				}
				for(int i=0; i<IntroAnimations.Length; i++)
				{
					List<string> states = new List<string>();
					if (IntroAnimations[i] != null)
					{
						// Enumerating an Animation yields its AnimationState objects, whose names
						// are what Play(string) accepts.
						foreach(AnimationState anim in IntroAnimations[i])
						{
							states.Add(anim.name);
						}
					}
					introAnimationStates.Add(states);
				}
			}
			
			if( Animations != null )
			{
				if (animationStates == null)
				{
					animationStates = new List<List<string>>();
				}
				for(int i=0; i<Animations.Length; i++)
				{
					List<string> states = new List<string>();
					if (Animations[i] != null)
					{
						foreach(AnimationState anim in Animations[i])
						{
							states.Add(anim.name);
						}
					}
					animationStates.Add(states);
				}
			}
		}
		
		void CreateAudioManagers()
		{
			Transform effectTransform = transform;
			// The IntroAudioManager getter runs its fallback here, so an AudioManager already on
			// this GameObject is reused before a child is created.
			if( IntroAudioClips != null && IntroAudioClips.Length > 0 )
			{
				if( IntroAudioManager == null )
				{
					// The new child is placed at local zero under this object, so it moves with
					// the effect.
					GameObject go = new GameObject("IntroAudioManager");
					Transform goTransform = go.GetComponent<Transform>();
					goTransform.parent = effectTransform;
					goTransform.localPosition = Vector3.zero;
					
					IntroAudioManager = go.AddComponent<AudioManager>();
					IntroAudioManager.isSoundFX = !IsBGMSound;
					IntroAudioManager.LayerNameToIgnore = IntroAudioManagerIgnoreLayerName;
					IntroAudioManager.IgnoreMuteSFXOnPause = IntroIgnoreMuteSFXOnPause;
				}
				
				for(int i=0; i<IntroAudioClips.Length; i++)
				{
					// Clips are added whether the manager came from the Inspector, from
					// GetComponent or was just created.
					IntroAudioManager.AddClip( IntroAudioClips[i] );
				}
			}
			
			if( AudioClips != null && AudioClips.Length > 0 )
			{
				// Unlike the intro, AudioManager has no GetComponent fallback, so a child is
				// created whenever the Inspector leaves it empty.
				if( AudioManager == null )
				{
					GameObject go = new GameObject("AudioManager");
					Transform goTransform = go.GetComponent<Transform>();
					goTransform.parent = effectTransform;
					goTransform.localPosition = Vector3.zero;
					
					AudioManager = go.AddComponent<AudioManager>();
					AudioManager.isSoundFX = !IsBGMSound;
					AudioManager.LayerNameToIgnore = AudioManagerIgnoreLayerName;
					AudioManager.IgnoreMuteSFXOnPause = IgnoreMuteSFXOnPause;
				}
				
				for(int i=0; i<AudioClips.Length; i++)
				{
					AudioManager.AddClip( AudioClips[i] );
				}
			}
		}
		
		/// <summary>
		/// Does work only with UseC2Timer set. It adds Quavarel.Timer.DeltaTime to the time of
		/// every state of each active, playing Animation, and advances each active, alive particle
		/// system by the same step.
		/// </summary>
		void Update()
		{
			if( UseC2Timer )
			{
				// do animations
				if ( Animations != null )
				{
					for(int i=0; i<Animations.Length; i++)
					{
						if(Animations[i] != null && Animations[i].gameObject.activeInHierarchy && Animations[i].isPlaying )
						{
							foreach(AnimationState anim in Animations[i])
							{
								anim.time += Quavarel.Timer.DeltaTime;
							}
						}
					}
				}
				// do particles
				if( ParticleSystems != null )
				{
					for(int i=0; i<ParticleSystems.Length; i++)
					{
						if( ParticleSystems[i].gameObject.activeInHierarchy && ParticleSystems[i].IsAlive() )
						{
							// The two false arguments leave child systems alone and continue from
							// the current state; restart would reset the system every frame.
							ParticleSystems[i].Simulate( Quavarel.Timer.DeltaTime, false, false );
						}
					}
				}
				
				// do intro animations
				if( IntroAnimations != null )
				{
					for(int i=0; i<IntroAnimations.Length; i++)
					{
						if( IntroAnimations[i] != null && IntroAnimations[i].gameObject.activeInHierarchy && IntroAnimations[i].isPlaying )
						{
							foreach(AnimationState anim in IntroAnimations[i])
							{
								anim.time += Quavarel.Timer.DeltaTime;
							}
						}
					}
				}
				
				// do intro particles
				if( IntroParticleSystems != null )
				{
					for(int i=0; i<IntroParticleSystems.Length; i++)
					{
						if( IntroParticleSystems[i].gameObject.activeInHierarchy && IntroParticleSystems[i].IsAlive() )
						{
							IntroParticleSystems[i].Simulate( Quavarel.Timer.DeltaTime, false, false );
						}
					}
				}
			}
		}
		
		void OnDestroy()
		{
			// Pending events are cancelled only on the first call; later calls just keep
			// IsDisposed true.
			if (!IsDisposed)
			{
				if (playEffectTimeEvent != null)
				{
					Quavarel.Timer.StopTimeEvent(playEffectTimeEvent);
					playEffectTimeEvent = null;
				}
				
				if (introTimeEvent != null)
				{
					Quavarel.Timer.StopTimeEvent(introTimeEvent);
					introTimeEvent = null;
				}
			}
			IsDisposed = true;
		}
		
		#endregion
		
		[ContextMenu("Set soft camera shake")]
		void SetSoftCameraShake()
		{
			// Editor helper that applies the soft preset. Because the payload is built in Awake,
			// it only takes effect on the next Awake.
			UseCameraShake = true;
			CameraShakeEffectMagnitude = GameCameraShakeEvent.SOFT_MAGNITUDE;
			CameraShakeEffectTime = GameCameraShakeEvent.SOFT_SHAKE_TIME;
		}

		[ContextMenu("Set hard camera shake")]
		void SetHardCameraShake()
		{
			// Editor helper that applies the hard preset, with the same Awake timing as the soft
			// one.
			UseCameraShake = true;
			CameraShakeEffectMagnitude = GameCameraShakeEvent.HARD_MAGNITUDE;
			CameraShakeEffectTime = GameCameraShakeEvent.HARD_SHAKE_TIME;
		}
	}
}
