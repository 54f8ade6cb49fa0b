// Stand-in for the Unity engine's KeyCode: the key codes the project names (Unity's values).
namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
        Space = 32,
        LeftBracket = 91,
        RightBracket = 93,
        B = 98,
        C = 99,
        D = 100,
        G = 103,
        L = 108,
        M = 109,
        N = 110,
        P = 112,
        Q = 113,
        S = 115,
        U = 117,
        V = 118,
        W = 119,
        Y = 121,
        UpArrow = 273,
        JoystickButton0 = 330,
        JoystickButton1 = 331,
        JoystickButton3 = 333,
        JoystickButton4 = 334,
        JoystickButton5 = 335
    }
}
