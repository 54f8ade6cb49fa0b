// Stand-in for the MOGA game controller plug-in. No controller is connected here, so the game's
// mapping of the controller's key and axis codes (RegisterInputKey/RegisterInputAxis) is not kept:
// GetKey reads no key as pressed and GetAxis reads every axis as 0.
using UnityEngine;

public static class MogaInput
{
    const int Disconnected = 0;

    public static int GetControllerState()
    {
        return Disconnected;
    }

    public static int GetControllerSupportedVersion()
    {
        return 0;
    }

    public static void RegisterInputKey(KeyCode key, int mogaKeyCode)
    {
    }

    public static void RegisterInputAxis(string axisName, int mogaAxisCode)
    {
    }

    public static bool GetKey(KeyCode key)
    {
        return false;
    }

    public static float GetAxis(string axisName)
    {
        return 0f;
    }
}
