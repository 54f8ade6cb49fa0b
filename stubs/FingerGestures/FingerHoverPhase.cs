// Stand-in for FingerGestures (William Ravaine): whether a finger came onto an object or left it.
public enum FingerHoverPhase
{
    Enter,
    Exit
}
