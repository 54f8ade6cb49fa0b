/*
 * Places a shield prop on a vehicle and animates it in. RaceEnhancementPropPlacement instantiates
 * a prefab under a parent at a local offset. Init must run before Toggle, which shows or hides
 * that instance. When turning on, Toggle scales this object in from ten times its size, and the
 * camera shakes hard and clip 0 plays when the tween completes. Defend gives a short punch-scale
 * pulse.
 */
using System;
using UnityEngine;
using QuaraVio.Core;
using QuaraVio.Core.EventAggregator.Events;
using QuaraVio.Core.Audio;

[Serializable]
public class RaceEnhancementPropPlacement
{
    public GameObject propPrefab;
    public Transform propParent;
    public Vector3 localPositionOffset;
    public Vector3 localRotationOffset;

    public GameObject PropInstance { get; set; }

    private GameObject propInstance;

    /// <summary>
    /// The rotation offset is given as Euler angles in degrees; the instance stays inactive unless
    /// startActive is true.
    /// </summary>
    public void Init(bool startActive = false)
    {
        PropInstance = GameObject.Instantiate(propPrefab) as GameObject;
        PropInstance.transform.parent = propParent;
        PropInstance.transform.localPosition = localPositionOffset;
        PropInstance.transform.localRotation = Quaternion.Euler(localRotationOffset);
        PropInstance.SetActive(startActive);
    }
}

public class ShieldEnhancementController : MonoBehaviour, IRaceEnhancement
{
    public RaceEnhancementPropPlacement propPlacement;
    public AudioManager audioManager;

    public void Init()
    {
        iTween.Init(gameObject);
        propPlacement.Init(false);
    }

    public void Toggle(bool state)
    {
        // Skips the prop when Init never ran, since the instance is then null.
        if (propPlacement.PropInstance)
        {
            propPlacement.PropInstance.SetActive(state);
        }

        if (state)
        {
            AnimateIn();
        }
    }

    public void AnimateIn()
    {
        iTween.ScaleFrom(gameObject,
            iTween.Hash("scale", Vector3.one * 10, 
                        "time", 0.5f,
                        "easetype", "linear",
                        "oncomplete", "ScaleInComplete",
                        "oncompletetarget", gameObject));
    }

    /// <summary>
    /// iTween calls this by name through the oncomplete and oncompletetarget entries, so it must
    /// keep this name.
    /// </summary>
    private void ScaleInComplete()
    {
        GameCameraShakeArguments args = new GameCameraShakeArguments();
        args.EffectMagnitude = GameCameraShakeEvent.HARD_MAGNITUDE;
        args.EffectTime = GameCameraShakeEvent.HARD_SHAKE_TIME;
        Quavarel.EventAggregator.GetEvent<GameCameraShakeEvent>().Publish(args);
        audioManager.Play(0);
    }

    public void Defend()
    {
        iTween.PunchScale(gameObject, Vector3.one * 2f, 0.5f);   
    }

    public void AnimateOut()
    {
    }
}
