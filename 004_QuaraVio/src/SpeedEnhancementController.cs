/*
 * Gives a vehicle two turbine props for a speed enhancement. Init must run first: it instantiates
 * both turbines inactive, readies iTween on them and caches each one's child ParticleSystem as a
 * thruster. Turning on shows the turbines and runs AnimateIn, which plays clip 2, scales this
 * object in from ten times its size, slides the turbines in from 10 units outward and fires the
 * thrusters. When the scale tween completes, the camera shakes, clip 0 plays and the thrusters
 * stop.
 */
using UnityEngine;
using QuaraVio.Core;
using QuaraVio.Core.EventAggregator.Events;
using QuaraVio.Core.Audio;

public class SpeedEnhancementController : MonoBehaviour, IRaceEnhancement
{
    public RaceEnhancementPropPlacement leftTurbine;
    public RaceEnhancementPropPlacement rightTurbine;
    public AudioManager audioManager;

    private ParticleSystem leftTurbineThruster;
    private ParticleSystem rightTurbineThruster;

    public void Init()
    {
        leftTurbine.Init(false);
        rightTurbine.Init(false);

        iTween.Init(gameObject);
        iTween.Init(leftTurbine.PropInstance);
        iTween.Init(rightTurbine.PropInstance);

        leftTurbineThruster =
            leftTurbine.PropInstance.GetComponentInChildren<ParticleSystem>();

        rightTurbineThruster =
            rightTurbine.PropInstance.GetComponentInChildren<ParticleSystem>();

    }

    public void Toggle(bool value)
    {
        leftTurbine.PropInstance.SetActive(value);
        rightTurbine.PropInstance.SetActive(value);

        if (value)
        {
            AnimateIn();
        }
    }

    public void ToggleThrusters(bool value)
    {
        if (value)
        {
            // Both thrusters are started or stopped together, with the left one's state deciding
            // for both.
            if (!leftTurbineThruster.isPlaying)
            {
                leftTurbineThruster.Play();
                rightTurbineThruster.Play();
            }
        }
        else
        {
            if (leftTurbineThruster.isPlaying)
            {
                leftTurbineThruster.Stop();
                rightTurbineThruster.Stop();
            }
        }
    }

    public void AnimateIn()
    {
        audioManager.Play(2);
        iTween.ScaleFrom(gameObject,
            iTween.Hash("scale", Vector3.one * 10, 
                        "time", 0.5f,
                        "easetype", "linear",
                        "oncomplete", "ScaleInComplete",
                        "oncompletetarget", gameObject));

        // MoveFrom starts each turbine at the shifted local position and moves it back to where it
        // stands: the left one from 10 units along +x, the right one from 10 units along -x.
        Vector3 leftTurbinePos = leftTurbine.PropInstance.transform.localPosition;
        leftTurbinePos.x += 10;

        Vector3 rightTurbinePos = rightTurbine.PropInstance.transform.localPosition;
        rightTurbinePos.x -= 10;

        iTween.MoveFrom(leftTurbine.PropInstance,
            iTween.Hash("position", leftTurbinePos, "time", 0.5f,
                        "islocal", true));

        iTween.MoveFrom(rightTurbine.PropInstance,
            iTween.Hash("position", rightTurbinePos, "time", 0.5f,
                        "islocal", true));

        ToggleThrusters(true);
    }

    /// <summary>
    /// iTween invokes this by name when the 0.5 second scale-in ends, so the thrusters fire only
    /// during the entry animation.
    /// </summary>
    private void ScaleInComplete()
    {
        GameCameraShakeArguments args = new GameCameraShakeArguments();
        args.EffectMagnitude = GameCameraShakeEvent.HARD_MAGNITUDE;
        args.EffectTime = GameCameraShakeEvent.HARD_SHAKE_TIME;
        Quavarel.EventAggregator.GetEvent<GameCameraShakeEvent>().Publish(args);
        audioManager.Play(0);

        ToggleThrusters(false);
   }

    public void AnimateOut()
    {
    }
}
