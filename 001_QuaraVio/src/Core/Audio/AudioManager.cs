/*
 * Unity component that gives each C2AudioClip entry its own AudioSource on a child object under a
 * holder named "AudioSource", with children named by their index. Four structures are kept in step
 * by index: the audioClip list, the audioSource array, the defaultAudioSourceVolume array and the
 * name-to-index dictionary. AddClip and RemoveClip keep them aligned and count references through
 * DependenciesCount. Awake builds the sources and subscribes to either the sound-effect or the
 * music master events, depending on isSoundFX, and OnDestroy unsubscribes the same pair. Start
 * applies the master volume, records default volumes and resolves the ignored layer. The Master*
 * methods react to global volume, mute, pitch and pause changes.
 */
using System.Collections.Generic;
using UnityEngine;
using QuaraVio.Core.Audio.Events;

namespace QuaraVio.Core.Audio
{
    [AddComponentMenu("C2/Audio/Audio Manager")]
    public class AudioManager : MonoBehaviour
    {
        /// <summary>
        /// Resolves the shared AudioMaster from the Quavarel container on first use; if none is
        /// registered it creates one and registers it as a singleton, so every manager that reads
        /// it afterwards shares that instance.
        /// </summary>
        public AudioMaster AudioMaster
        {
            get
            {
                if (audioMaster == null)
                {
                    if (Quavarel.CanResolve<AudioMaster>())
                    {
                        audioMaster = Quavarel.Resolve<AudioMaster>();
                    }
                    else
                    {
                        audioMaster = new AudioMaster();
                        Quavarel.RegisterSingleton<AudioMaster>(audioMaster);
                    }
                }
                return audioMaster;
            }
        }

        /// <summary>
        /// Layer name turned into a layer index in Start. Objects on that layer skip master mute
        /// and master SFX volume unless the volume event sets IgnoreLayerEvaluation.
        /// </summary>
        [SerializeField]
        string layerNameToIgnore;

        /// <summary>
        /// Entry i corresponds to audioSource[i] and to the child object named i.
        /// </summary>
        public List<C2AudioClip> audioClip = new List<C2AudioClip>();

        /// <summary>
        /// Decides which master events Awake subscribes to, which master volume CreateObject
        /// multiplies in, and whether 3D settings and SFX muting apply.
        /// </summary>
        public bool isSoundFX = true;

        /// <summary>
        /// When true, the one-argument MasterMuteSFX leaves every source unchanged.
        /// </summary>
        [SerializeField]
        bool ignoreMuteSFXOnPause = false;

        public string LayerNameToIgnore
        {
            get
            {
                return layerNameToIgnore;
            }

            set
            {
                layerNameToIgnore = value;
            }
        }
        public bool IgnoreMuteSFXOnPause
        {
            get
            {
                return ignoreMuteSFXOnPause;
            }

            set
            {
                ignoreMuteSFXOnPause = value;
            }
        }

        /// <summary>
        /// Maps a clip name to its index. It is rebuilt in Awake, extended by AddClip and shifted
        /// down by RemoveClip.
        /// </summary>
        private Dictionary<string, int> audioIndexDictionary = new Dictionary<string, int>();
        Transform myTransform;
        GameObject myGameObject;
        AudioSource[] audioSource = new AudioSource[0];
        /// <summary>
        /// Clip volumes before master scaling, restored by ResetDefaultVolumes. They are filled in
        /// Start and extended by AddClip.
        /// </summary>
        float[] defaultAudioSourceVolume = new float[0];
        private AudioMaster audioMaster;
        /// <summary>
        /// Stays 0 until Start runs, after which it is -1 when no layer name is set, or the result
        /// of LayerMask.NameToLayer.
        /// </summary>
        private int ignoredLayerIndex;

        /// <summary>
        /// Only the upper bound is checked, so a negative index throws from the list indexer. A
        /// null entry is skipped without logging, and a positive DelayTime is passed to PlayDelayed
        /// in seconds.
        /// </summary>
        public void Play(int index)
        {
            if (audioClip.Count > index)
            {
                if (audioClip[index] != null)
                {
                    if (audioClip[index].DelayTime > 0)
                    {
                        audioSource[index].PlayDelayed(audioClip[index].DelayTime);
                    }
                    else
                    {
                        audioSource[index].Play();
                    }
                }
            }
            else
            {
                Quavarel.LogError("AudioManager does not have that clip");
            }
        }

        /// <summary>
        /// Returns false for a null entry, and logs an error and returns false when the index is
        /// past the end.
        /// </summary>
        public bool IsPlaying(int index)
        {
            if (audioClip.Count > index)
            {
                if (audioClip[index] != null)
                {
                    return audioSource[index].isPlaying;
                }
                return false;
            }
            else
            {
                Quavarel.LogError("AudioManager does not have that clip");
                return false;
            }
        }

        /// <summary>
        /// Finds only names registered by Awake or AddClip. An unknown name is logged and ignored.
        /// </summary>
        public void Play(string clipName)
        {
            int index = GetAudioIndex(clipName);
            if (index == -1)
            {
                Quavarel.LogError(string.Format("Audio with name {0} does not exist.", clipName));
                return;
            }
            if (audioClip[index].DelayTime > 0)
            {
                audioSource[index].PlayDelayed(audioClip[index].DelayTime);
            }
            else
            {
                audioSource[index].Play();
            }
        }

        /// <summary>
        /// Delayed clips are always rescheduled. Looping clips that are already playing keep
        /// playing, while non-looping clips restart from the beginning.
        /// </summary>
        public void PlayAllClips()
        {
            if (audioSource != null)
            {
                for (int i = 0; i < audioSource.Length; i++)
                {
                    if (audioClip[i] != null && audioSource[i] != null)
                    {
                        if (audioClip[i].DelayTime > 0)
                        {
                            audioSource[i].PlayDelayed(audioClip[i].DelayTime);
                        }
                        else
                        {
                            if (audioSource[i].loop)
                            {
                                if (!audioSource[i].isPlaying)
                                    audioSource[i].Play();
                            }
                            else
                            {
                                audioSource[i].Play();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// No bounds check is made, so an out-of-range index throws.
        /// </summary>
        public void Stop(int index)
        {
            audioSource[index].Stop();
        }

        /// <summary>
        /// An unknown name returns silently, whereas Play(string) logs an error.
        /// </summary>
        public void Stop(string clipName)
        {
            int index = GetAudioIndex(clipName);
            if (index == -1)
            {
                return;
            }

            audioSource[index].Stop();

        }
        public void StopAllClips()
        {
            if (audioSource != null)
            {
                for (int i = 0; i < audioSource.Length; i++)
                {
                    if (audioSource[i] != null)
                    {
                        audioSource[i].Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Sets the raw volume without multiplying in any master volume.
        /// </summary>
        public void SetVolume(int index, float vol)
        {
            if (audioSource == null)
            {
                Quavarel.Log("Audio source null.");
                return;
            }
            if (index < 0 || index >= audioSource.Length)
            {
                Quavarel.LogWarning("Audio clip in specified index don't exist.");
                return;
            }
            audioSource[index].volume = vol;
        }

        public void SetVolume(string clipName, float vol)
        {
            int index = GetAudioIndex(clipName);
            if (index == -1)
            {
                return;
            }

            audioSource[index].volume = vol;

        }
        /// <summary>
        /// Writes pitch directly. MasterPitch uses this overload when applying a fixed value.
        /// </summary>
        public void SetPitch(int index, float pitchVal)
        {
            if (index < 0 || index >= audioSource.Length)
            {
                Quavarel.LogWarning("Audio clip in specified index don't exist.");
                return;
            }
            audioSource[index].pitch = pitchVal;
        }

        public void SetPitch(string clipName, float pitchVal)
        {
            int index = GetAudioIndex(clipName);
            if (index == -1)
            {
                return;
            }

            audioSource[index].pitch = pitchVal;

        }

        public void SetLoop(int index, bool loop)
        {
            if (index < 0 || index >= audioSource.Length)
            {
                Quavarel.LogWarning("Audio clip in specified index don't exist.");
                return;
            }
            audioSource[index].loop = loop;
        }
        public void SetLoop(string clipName, bool loop)
        {
            int index = GetAudioIndex(clipName);
            if (index == -1)
            {
                return;
            }

            audioSource[index].loop = loop;

        }
        public void SetMute(int index, bool mute)
        {
            if (index < 0 || index >= audioSource.Length)
            {
                Quavarel.LogWarning("Audio clip in specified index don't exist.");
                return;
            }
            audioSource[index].mute = mute;
        }
        public void SetMute(string clipName, bool mute)
        {
            int index = GetAudioIndex(clipName);
            if (index == -1)
            {
                return;
            }
            if (audioSource[index] != null)
            {
                audioSource[index].mute = mute;
            }

        }
        /// <summary>
        /// Has an effect only on sound-effect managers and leaves music sources unchanged. Spread
        /// defaults to 0.
        /// </summary>
        public void Set3DSoundSettings(int index, float minDistanceVal, float maxDistanceVal, float spread = 0)
        {
            if (index < 0 || index >= audioSource.Length)
            {
                Quavarel.LogWarning("Audio clip in specified index don't exist.");
                return;
            }
            if (isSoundFX)
            {
                audioSource[index].minDistance = minDistanceVal;
                audioSource[index].maxDistance = maxDistanceVal;
                audioSource[index].spread = spread;
            }

        }

        /// <summary>
        /// Unlike the index overload, this one leaves spread as it was.
        /// </summary>
        public void Set3DSoundSettings(string clipName, float minDistanceVal, float maxDistanceVal)
        {
            if (isSoundFX)
            {
                int index = GetAudioIndex(clipName);
                if (index > -1)
                {
                    audioSource[index].minDistance = minDistanceVal;
                    audioSource[index].maxDistance = maxDistanceVal;
                }

            }
        }

        public void MasterVolumeSFX(MasterVolumeSFXArgument argument)
        {
            bool onIgnoredLayer = (myGameObject.layer == ignoredLayerIndex);

            // Volume is applied when the caller skips layer checks or the object is not on the
            // ignored layer. Example: clip 0.5, argument 0.8, master 0.5 gives 0.2.
            if (argument.IgnoreLayerEvaluation || (!argument.IgnoreLayerEvaluation && onIgnoredLayer == false))
            {
                for (int i = 0; i < audioSource.Length; i++)
                {
                    if (audioSource[i] != null)
                    {
                        // Starts from the clip's authored volume rather than the current source
                        // volume, so repeated events replace the earlier value instead of
                        // compounding it.
                        audioSource[i].volume = audioClip[i].volume * argument.SFXVolume * AudioMaster.VolumeSFX;
                    }
                }
            }
        }

        /// <summary>
        /// The event value is used directly, without AudioMaster.VolumeBGM. Example: clip volume
        /// 0.8 with vol 0.5 gives 0.4.
        /// </summary>
        public void MasterVolumeBGM(float vol)
        {
            if (audioSource != null)
            {
                for (int i = 0; i < audioSource.Length; i++)
                {
                    if (audioSource[i] != null)
                    {
                        audioSource[i].volume = audioClip[i].volume * vol;
                    }
                }
            }
        }

        /// <summary>
        /// Mutes or unmutes every source only on a sound-effect manager that is off the ignored
        /// layer and has not opted out through ignoreMuteSFXOnPause.
        /// </summary>
        public void MasterMuteSFX(bool mute)
        {
            if (isSoundFX && myGameObject.layer != ignoredLayerIndex)
            {
                if (!ignoreMuteSFXOnPause)
                {
                    for (int i = 0; i < audioSource.Length; i++)
                    {
                        if (audioSource[i] != null)
                        {
                            audioSource[i].mute = mute;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same as the one-argument version, except the caller supplies the opt-out flag in place
        /// of the serialized field.
        /// </summary>
        public void MasterMuteSFX(bool mute, bool ignoreMuteSFXOnPauseLocal)
        {
            if (isSoundFX && myGameObject.layer != ignoredLayerIndex)
            {
                if (!ignoreMuteSFXOnPauseLocal)
                {
                    for (int i = 0; i < audioSource.Length; i++)
                    {
                        if (audioSource[i] != null)
                        {
                            audioSource[i].mute = mute;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies only to music managers that are off the ignored layer.
        /// </summary>
        public void MasterMuteBGM(bool mute)
        {
            if (!isSoundFX && audioSource != null)
            {
                if (myGameObject.layer != ignoredLayerIndex)
                {
                    for (int i = 0; i < audioSource.Length; i++)
                    {
                        if (audioSource[i] != null)
                        {
                            audioSource[i].mute = mute;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With fixedValue true, each pitch is set to val. Otherwise val is added to the current
        /// pitch, so 1 with val 0.2 becomes 1.2, and further calls keep adding.
        /// </summary>
        public void MasterPitch(float val, bool fixedValue)
        {
            for (int i = 0; i < audioSource.Length; i++)
            {
                if (audioSource[i] == null)
                {
                    continue;
                }

                if (fixedValue)
                {
                    SetPitch(i, val);
                }
                else
                {
                    audioSource[i].pitch += val;

                }
            }
        }

        /// <summary>
        /// Runs on music managers only. Resuming calls Play on every non-null source, including
        /// sources that were not playing before the pause.
        /// </summary>
        public void MasterPauseBGM(bool isPausing)
        {
            if (!isSoundFX)
            {
                for (int i = 0; i < audioSource.Length; i++)
                {
                    if (audioSource[i] == null)
                    {
                        continue;
                    }

                    if (isPausing)
                    {
                        audioSource[i].Pause();
                    }
                    else
                    {
                        audioSource[i].Play();
                    }
                }
            }
        }

        /// <summary>
        /// Adds fadeFactor to every source's current volume, so a negative value lowers volume and
        /// repeated calls accumulate.
        /// </summary>
        public void MasterFadeSounds(float fadeFactor)
        {
            for (int i = 0; i < audioSource.Length; i++)
            {
                if (audioSource[i] != null)
                {
                    audioSource[i].volume += fadeFactor;
                }
            }
        }

        public void ResetDefaultVolumes()
        {
            ResetDefaultVolumes(false);
        }

        /// <summary>
        /// Restores each default volume, then multiplies by the music or sound-effect master volume
        /// chosen by the argument rather than by isSoundFX. Example: default 0.6 with VolumeSFX 0.5
        /// gives 0.3. The parameterless overload uses the sound-effect volume.
        /// </summary>
        public void ResetDefaultVolumes(bool isBGM)
        {
            for (int i = 0; i < audioSource.Length; i++)
            {
                if (audioSource[i] != null)
                {
                    audioSource[i].volume = defaultAudioSourceVolume[i];
                    if (isBGM)
                    {
                        audioSource[i].volume *= AudioMaster.VolumeBGM;
                    }
                    else
                    {
                        audioSource[i].volume *= AudioMaster.VolumeSFX;
                    }
                }

            }
        }

        /// <summary>
        /// When the name is already registered, only the reference count of the existing entry goes
        /// up and no new source is made. For a new clip, the array is reallocated before
        /// CreateObject writes to slot length - 1; with the other order that slot would be out of
        /// range.
        /// </summary>
        public void AddClip(C2AudioClip c2AudioClip)
        {
            int index = GetAudioIndex(c2AudioClip.name);
            if (index == -1)
            {
                c2AudioClip.DependenciesCount += 1;
                int length = audioSource.Length + 1;
                if (string.IsNullOrEmpty(c2AudioClip.name))
                {
                    c2AudioClip.name = c2AudioClip.clip.name;
                }
                audioClip.Add(c2AudioClip);
                SetAudioSourceArray(length);
                CreateObject(c2AudioClip, length - 1);
                System.Array.Resize(ref defaultAudioSourceVolume, length);
                defaultAudioSourceVolume[length - 1] = c2AudioClip.volume;
                audioIndexDictionary.Add(c2AudioClip.name, length - 1);
            }
            else
            {
                audioClip[index].DependenciesCount += 1;
            }
        }

        /// <summary>
        /// Walks backward because RemoveClip removes entries from audioClip. Each entry is released
        /// once, so an entry whose count was above one stays in place.
        /// </summary>
        public void ClearList()
        {
            if (audioClip != null)
            {
                for (int i = audioClip.Count - 1; i >= 0; i--)
                {
                    RemoveClip(audioClip[i]);
                }
            }
        }

        /// <summary>
        /// The count drops even when the name is not registered. At zero, the child is destroyed,
        /// the entry is removed and every higher index shifts down. Example: removing index 1 of
        /// three makes child "2" become "1", and the dictionary value for that clip goes from 2 to
        /// 1.
        /// </summary>
        public void RemoveClip(C2AudioClip c2AudioClip)
        {
            if (c2AudioClip == null)
            {
                Quavarel.Log("Remove clip is null");
                return;
            }
            int index = GetAudioIndex(c2AudioClip.name);
            c2AudioClip.DependenciesCount -= 1;
            if (index >= 0)
            {
                if (c2AudioClip.DependenciesCount <= 0)
                {
                    // Destroy takes effect at the end of the frame, so the child is detached
                    // first. That way RenameObjects and SetAudioSourceArray no longer see it among
                    // the holder's children.
                    audioSource[index].transform.parent = null;
                    Destroy(audioSource[index].gameObject);
                    audioClip.Remove(c2AudioClip);
                    audioIndexDictionary.Remove(c2AudioClip.name);
                    foreach (string key in new List<string>(audioIndexDictionary.Keys))
                    {
                        if (audioIndexDictionary[key] > index)
                        {
                            audioIndexDictionary[key] -= 1;
                        }
                    }
                    RenameObjects(index);
                }
            }
        }

        /// <summary>
        /// Child names are parsed as integers, so any non-numeric child under the holder throws a
        /// FormatException. The array is then rebuilt at the new clip count.
        /// </summary>
        public void RenameObjects(int index)
        {
            foreach (Transform trans in GetAudioSourceParent())
            {
                if (int.Parse(trans.name) > index)
                {
                    trans.name = (int.Parse(trans.name) - 1).ToString();
                }
            }
            SetAudioSourceArray(audioClip.Count);
        }

        /// <summary>
        /// Returns -1 for an unknown name.
        /// </summary>
        private int GetAudioIndex(string clipName)
        {
            if (audioIndexDictionary != null && audioIndexDictionary.ContainsKey(clipName))
            {
                return audioIndexDictionary[clipName];
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Looks for an existing "AudioSource" child among this object's direct children and
        /// creates one at the local origin when none exists.
        /// </summary>
        private Transform GetAudioSourceParent()
        {
            Transform trans = null;
            foreach (Transform t in transform)
            {
                if (t.name == "AudioSource")
                {
                    return t;
                }
            }

            GameObject g = new GameObject("AudioSource");
            trans = g.transform;
            if (myTransform)
            {
                trans.parent = myTransform;
            }
            else
            {
                trans.parent = transform;
            }

            g.transform.localPosition = Vector3.zero;
            return trans;
        }

        /// <summary>
        /// CreateAudioSource skips indices whose child object already exists. AudioSourceArray then
        /// reads every child back, so those pre-existing sources fill their slots as well.
        /// </summary>
        private void Awake()
        {
            myTransform = transform;
            myGameObject = gameObject;

            CreateAudioSource();
            AudioSourceArray();

            // Only entries with an assigned clip are registered, each counting one reference. A
            // duplicate name makes Dictionary.Add throw.
            audioIndexDictionary = new Dictionary<string, int>(audioClip.Count);
            for (int i = 0; i < audioClip.Count; i++)
            {
                if (audioClip[i].clip != null)
                {
                    if (string.IsNullOrEmpty(audioClip[i].name))
                    {
                        audioClip[i].name = audioClip[i].clip.name;
                    }
                    audioIndexDictionary.Add(audioClip[i].name, i);
                    audioClip[i].DependenciesCount += 1;
                }
            }
            if (isSoundFX)
            {
                Quavarel.EventAggregator.GetEvent<MasterVolumeSFXEvent>().Subscribe(MasterVolumeSFX);
                Quavarel.EventAggregator.GetEvent<MasterMuteSFXEvent>().Subscribe(MasterMuteSFX);
            }
            else
            {
                Quavarel.EventAggregator.GetEvent<MasterVolumeBGMEvent>().Subscribe(MasterVolumeBGM);
                Quavarel.EventAggregator.GetEvent<MasterMuteBGMEvent>().Subscribe(MasterMuteBGM);
            }
        }

        /// <summary>
        /// Both sound-effect branches set IgnoreLayerEvaluation, so objects on the ignored layer
        /// still get their initial volume.
        /// </summary>
        void Start()
        {
            if (AudioMaster != null)
            {
                if (isSoundFX)
                {
                    var changedArg = new MasterVolumeSFXArgument();
                    changedArg.SFXVolume = 1;
                    changedArg.IgnoreLayerEvaluation = true;
                    MasterVolumeSFX(changedArg);
                }
                else
                {
                    MasterVolumeBGM(AudioMaster.VolumeBGM);
                }
            }
            else
            {
                if (isSoundFX)
                {
                    var changedArg = new MasterVolumeSFXArgument();
                    changedArg.SFXVolume = 1;
                    changedArg.IgnoreLayerEvaluation = true;
                    MasterVolumeSFX(changedArg);
                }
                else
                {
                    MasterVolumeBGM(1);
                }
            }
            // Defaults record the authored clip volumes, sized to match the source array.
            defaultAudioSourceVolume = new float[audioSource.Length];

            for (int i = 0; i < audioClip.Count; i++)
            {
                if (audioClip[i] != null)
                {
                    defaultAudioSourceVolume[i] = audioClip[i].volume;
                }
            }
            ignoredLayerIndex = !string.IsNullOrEmpty(LayerNameToIgnore) ? LayerMask.NameToLayer(LayerNameToIgnore) : -1;
        }

        private void OnDestroy()
        {
            if (isSoundFX)
            {
                Quavarel.EventAggregator.GetEvent<MasterVolumeSFXEvent>().Unsubscribe(MasterVolumeSFX);
                Quavarel.EventAggregator.GetEvent<MasterMuteSFXEvent>().Unsubscribe(MasterMuteSFX);
            }
            else
            {
                Quavarel.EventAggregator.GetEvent<MasterVolumeBGMEvent>().Unsubscribe(MasterVolumeBGM);
                Quavarel.EventAggregator.GetEvent<MasterMuteBGMEvent>().Unsubscribe(MasterMuteBGM);
            }
        }

        /// <summary>
        /// Also available from the component's context menu. A child is created only for an index
        /// that has no existing child object and whose clip is assigned.
        /// </summary>
        [ContextMenu("Create Audio Source")]
        void CreateAudioSource()
        {
            int nonAudioClips = audioClip.Count;
            for (int i = 0; i < audioClip.Count; i++)
            {
                if (audioClip[i].clip == null)
                {
                    nonAudioClips--;
                }
            }
            audioSource = new AudioSource[audioClip.Count];
            for (int i = 0; i < audioClip.Count; i++)
            {
                if (ObjectExist(GetAudioSourceParent(), i.ToString()))
                {
                    continue;
                }
                if (audioClip[i].clip != null)
                {
                    CreateObject(audioClip[i], i);
                }
            }
        }

        /// <summary>
        /// The child is named by its index so that SetAudioSourceArray and RenameObjects can parse
        /// its position back. Volume is multiplied by the master volume, so 0.8 with VolumeSFX 0.5
        /// starts at 0.4. 3D settings are applied only when both distances are positive.
        /// </summary>
        void CreateObject(C2AudioClip c2AudioClip, int index)
        {
            GameObject obj = new GameObject(index.ToString());
            obj.transform.parent = GetAudioSourceParent();
            obj.transform.localPosition = Vector3.zero;
            AudioSource source;
            source = obj.AddComponent<AudioSource>();
            source.clip = c2AudioClip.clip;
            source.playOnAwake = c2AudioClip.playOnAwake;
            source.loop = c2AudioClip.loop;
            source.volume = c2AudioClip.volume;
            source.pitch = c2AudioClip.pitch;
            source.spatialBlend = c2AudioClip.spatialBlend;
            source.rolloffMode = c2AudioClip.RolloffMode;
            audioSource[index] = source;
            if (AudioMaster != null)
            {
                source.volume *= !isSoundFX ?  AudioMaster.VolumeBGM : AudioMaster.VolumeSFX;
            }
            if (c2AudioClip.MinAudioDistance > 0 && c2AudioClip.MaxAudioDistance > 0)
            {
                Set3DSoundSettings(index, c2AudioClip.MinAudioDistance, c2AudioClip.MaxAudioDistance, c2AudioClip.Spread);
            }
            if (c2AudioClip.playOnAwake)
            {
                audioSource[index].Play();
            }
        }

        bool ObjectExist(Transform trans, string name)
        {
            bool b = false;
            foreach (Transform t in trans)
            {
                if (t.name == name)
                {
                    b = true;
                }
            }
            return b;
        }

        void AudioSourceArray()
        {
            SetAudioSourceArray(audioClip.Count);
        }

        /// <summary>
        /// Places each child's AudioSource at the index parsed from its name, so a child named at
        /// or beyond length throws. When length is 0, the children are not scanned and the holder
        /// is not created.
        /// </summary>
        void SetAudioSourceArray(int length)
        {
            audioSource = new AudioSource[length];
            if (length > 0)
            {
                foreach (Transform trans in GetAudioSourceParent())
                {
                    audioSource[int.Parse(trans.name)] = trans.GetComponent<AudioSource>();
                }
            }
        }
    }

}
