// Stand-in for the MOGA game controller plug-in. No controller is connected unless a test or the
// host says so (SetControllerState). The game maps the controller's key and axis codes to Unity
// key codes and axis names (RegisterInputKey/RegisterInputAxis); GetKey and GetAxis read the state
// that a test or the host sets by controller code (SetKeyCode/SetAxisCode).
using System.Collections.Generic;
using UnityEngine;

public static class MogaInput
{
    const int Disconnected = 0;

    static int controllerState = Disconnected;
    static int supportedVersion;
    static readonly Dictionary<KeyCode, int> keyCodes = new Dictionary<KeyCode, int>();
    static readonly Dictionary<string, int> axisCodes = new Dictionary<string, int>();
    static readonly HashSet<int> pressedKeys = new HashSet<int>();
    static readonly Dictionary<int, float> axisValues = new Dictionary<int, float>();

    /// <summary>For tests and the host: 1 = connected, 0 = disconnected; and the controller's version.</summary>
    public static void SetControllerState(int state, int version)
    {
        controllerState = state;
        supportedVersion = version;
    }

    /// <summary>For tests and the host: presses or releases the controller key with this code.</summary>
    public static void SetKeyCode(int mogaKeyCode, bool pressed)
    {
        if (pressed)
        {
            pressedKeys.Add(mogaKeyCode);
        }
        else
        {
            pressedKeys.Remove(mogaKeyCode);
        }
    }

    /// <summary>For tests and the host: sets the controller axis with this code (-1..1).</summary>
    public static void SetAxisCode(int mogaAxisCode, float value)
    {
        axisValues[mogaAxisCode] = value;
    }

    public static int GetControllerState()
    {
        return controllerState;
    }

    public static int GetControllerSupportedVersion()
    {
        return supportedVersion;
    }

    public static void RegisterInputKey(KeyCode key, int mogaKeyCode)
    {
        keyCodes[key] = mogaKeyCode;
    }

    public static void RegisterInputAxis(string axisName, int mogaAxisCode)
    {
        axisCodes[axisName] = mogaAxisCode;
    }

    public static bool GetKey(KeyCode key)
    {
        int code;
        return controllerState != Disconnected && keyCodes.TryGetValue(key, out code) && pressedKeys.Contains(code);
    }

    public static float GetAxis(string axisName)
    {
        int code;
        float value;
        if (controllerState == Disconnected || !axisCodes.TryGetValue(axisName, out code) || !axisValues.TryGetValue(code, out value))
        {
            return 0f;
        }
        return value;
    }
}
