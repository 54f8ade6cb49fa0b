// Stand-in for FingerGestures (William Ravaine): the phase of a finger hovering over an object (the
// game names only Enter; any other phase is a finger leaving it).
public enum FingerHoverPhase
{
    Enter
}
