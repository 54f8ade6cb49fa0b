using UnityEngine;

using QuaraVio.NitroChimpWTCore.GameInput;

public class TouchInputDummy : MonoBehaviour {

    void OnGUI()
    {
        /// THIS IS A HACK ///
        /// THIS IS A HACK ///
        /// THIS IS A HACK ///
        /// THIS IS A HACK ///
        if (GUI.RepeatButton(new Rect(20, Screen.height - 120, 50, 50), "Up"))
        {
            TouchInput.ChangeLanesUp();
        }
        else if (GUI.RepeatButton(new Rect(20, Screen.height - 60, 50, 50), "Down"))
        {
            TouchInput.ChangeLanesDown();
        }
        else
        {
            TouchInput.ChangeLanesNone();
        }

        if (GUI.RepeatButton(new Rect(Screen.width - 100, Screen.height - 40, 50, 50), "Accel"))
        {
            TouchInput.Accelerate();
        }
        else
        {
            TouchInput.Deaccelerate();
        }
    }
}
