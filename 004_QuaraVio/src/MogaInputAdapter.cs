/*
 * Translates a MOGA gamepad into the game's touch-input calls each frame while the controller
 * reports state 1. The left stick's vertical axis changes lanes, buttons drive acceleration, item
 * use, overtake and flips, and the right stick drives stunts or rotation-based flips depending on
 * the controller mode field. Item activation goes to the player's vehicle through a
 * TrackController that is resolved again whenever it is missing or disposed. Key and axis mappings
 * are registered in Start, before Update reads them.
 */
using QuaraVio.Core;
using QuaraVio.Core.SubActions;
using QuaraVio.NitroChimpWTCore.GameInput;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using UnityEngine;

public class MogaInputAdapter : MonoBehaviour
{
    private TrackController trackController;
    private float yLAxisVal;
    private float xRAxisVal;
    private float yRAxisVal;
    /// <summary>
    /// Defaults to 0, which selects button-driven flips in Update; any other value maps right-stick
    /// rotation to flips instead.
    /// </summary>
    private int mogaControllerMode;
    /// <summary>
    /// Seconds that must pass between item activations, so holding the button fires roughly every
    /// 0.3 s rather than every frame.
    /// </summary>
    private const float ACTIVATE_ITEM_COOLDOWN = 0.3f;
    private float itemActivatedTime;
    [SerializeField]
    private float rotAngleMinimum = 0f;
    private Vector2 prevDirection = Vector2.zero;

    public TrackController TrackController
    {
        get
        {
            // Re-resolves when there is no cached controller or the cached one is disposed; a
            // freshly resolved but disposed controller is dropped, so callers see null.
            if (this.trackController == null || (this.trackController != null && this.trackController.IsDisposed))
            {
                if (C2gs.CanResolve<TrackController>())
                {
                    this.trackController = C2gs.Resolve<TrackController>();
                    if (this.trackController != null && this.trackController.IsDisposed)
                    {
                        this.trackController = null;
                    }
                }
                else
                {
                    this.trackController = null;
                }
            }

            return this.trackController;
        }
    }

    private void RegisterInput()
    {
        //PLUGIN HAS UPDATED TO VERSION 1, IF IT IS ACTUALLY 0 WE SHOULD KNOW THAT!!!
        bool isThirdParty = (MogaInput.GetControllerSupportedVersion() == 1);

        //The first call to register an input returns the default maping
        //If this is not the first call will alter the old default map for the input to the new keycode
        MogaInput.RegisterInputKey(KeyCode.JoystickButton0, 96);
        // Maps joystick buttons and named axes to MOGA inputs; Update reads exactly these keys and
        // axis names, so they must stay in step.
        MogaInput.RegisterInputKey(KeyCode.JoystickButton1, 97);
        MogaInput.RegisterInputKey(KeyCode.JoystickButton3, 102);
        MogaInput.RegisterInputKey(KeyCode.JoystickButton4, 103);
        MogaInput.RegisterInputKey(KeyCode.JoystickButton5, 100);
        //The first call to register an axis returns the default maping set by the user 
        MogaInput.RegisterInputAxis("Vertical", 1); //Y LEFT
        MogaInput.RegisterInputAxis("R Horizontal", 11); //X RIGHT
        MogaInput.RegisterInputAxis("R Vertical", 14); //Y RIGHT
    }

    private void Start()
    {
        this.RegisterInput();
    }

    private void Update()
    {
        // Nothing is sent to TouchInput on frames where the controller state is anything other
        // than 1.
        if (MogaInput.GetControllerState() == 1)
        {
            // Called every frame, so releasing the button switches to deceleration on the next
            // frame.
            if (MogaInput.GetKey(KeyCode.JoystickButton0))
            {
                TouchInput.Accelerate();
            }
            else
            {
                TouchInput.Deaccelerate();
            }

            if (MogaInput.GetKey(KeyCode.JoystickButton1))
            {
                this.ActivateItem();
            }

            if (MogaInput.GetKey(KeyCode.JoystickButton5))
            {
                this.ActivateOvertake();
            }

            this.yLAxisVal = MogaInput.GetAxis("Vertical");
            this.xRAxisVal = MogaInput.GetAxis("R Horizontal");
            this.yRAxisVal = MogaInput.GetAxis("R Vertical");

            // Exact zero means no lane change; any other value counts, negative steering up and
            // positive steering down.
            if (this.yLAxisVal == 0.0f)
            {
                TouchInput.ChangeLanesNone();
            }
            else if (this.yLAxisVal < 0)
            {
                TouchInput.ChangeLanesUp();
            }
            else
            {
                TouchInput.ChangeLanesDown();
            }

            if (this.mogaControllerMode == 0)
            {
                // Button 3 wins over button 4 when both are held; with neither pressed, wheelie
                // and flip are cancelled every frame.
                if (MogaInput.GetKey(KeyCode.JoystickButton3))
                {
                    TouchInput.DoBackFlip();
                    TouchInput.DoWheelie();
                }
                else if (MogaInput.GetKey(KeyCode.JoystickButton4))
                {
                    TouchInput.DoFrontFlip();
                }
                else
                {
                    TouchInput.CancelWheelie();
                    TouchInput.DoFlipNone();
                }

                if (this.xRAxisVal != 0.0f || this.yRAxisVal != 0.0f)
                {
                    // The vertical axis is negated, so stick input (0.5, 0.8) becomes the stunt
                    // direction (0.5, -0.8).
                    Vector2 arrowDirection = new Vector2(this.xRAxisVal, -this.yRAxisVal);
                    TouchInput.DoStunt(arrowDirection, 200.0f, 0.0f);
                }
            }
            else
            {
                if (this.xRAxisVal != 0.0f || this.yRAxisVal != 0.0f)
                {
                    bool isButtonCPressed = MogaInput.GetKey(KeyCode.JoystickButton4);
                    Vector2 inputDirection = new Vector2(this.xRAxisVal, -this.yRAxisVal);

                    // With button 4 held, the stick fires a stunt; otherwise stick motion is read
                    // as rotation against the last non-zero direction.
                    if (isButtonCPressed)
                    {
                        TouchInput.DoStunt(inputDirection, 200.0f, 0.0f);
                    }
                    else
                    {
                        this.UpdateRotation(inputDirection, this.prevDirection);
                        // Stored only while the stick is off centre, so after a release the next
                        // rotation is measured from the last direction held.
                        this.prevDirection = inputDirection;
                    }
                }
                else
                {
                    TouchInput.CancelWheelie();
                    TouchInput.DoFlipNone();
                }
            }
        }
    }

    /// <summary>
    /// Vector2.Angle gives an unsigned angle from 0 to 180, and the z of the cross product gives
    /// the turn sense. Example: prev (1,0) to input (0,1) gives angle 90 and z = 1*1 - 0*0 = 1, a
    /// counter-clockwise turn, which triggers a back flip and a wheelie.
    /// </summary>
    private void UpdateRotation(Vector2 inputDir, Vector2 prevDir)
    {
        float angle = Vector2.Angle(prevDir, inputDir);
        Vector3 dirCross = Vector3.Cross(prevDir, inputDir);

        if (angle > this.rotAngleMinimum)
        {
            if (dirCross.z > 0)
            {
                TouchInput.DoBackFlip();
                TouchInput.DoWheelie();
            }
            else if (dirCross.z < 0)
            {
                angle *= -1;
                TouchInput.DoFrontFlip();
            }
        }
        else
        {
            angle = 0;
        }
    }

    private void ActivateItem()
    {
        if (this.TrackController != null && this.TrackController.PlayerVehicle != null &&
            Time.time - this.itemActivatedTime > MogaInputAdapter.ACTIVATE_ITEM_COOLDOWN)
        {
            // Published on the vehicle's own aggregator, not the global one, so only that
            // vehicle's action processor receives it.
            this.TrackController.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<SubActionActivatedEvent>().Publish();
            this.itemActivatedTime = Time.time;
        }
    }

    public void ActivateOvertake()
    {
        C2gs.EventAggregator.GetEvent<OvertakeEvent>().Publish();
    }


}
