/*
 * Holds a push frequency in hours and a string-keyed control map.
 */
using System.Collections.Generic;
public class PushControl
{
    public int frequencyHours;
    public Dictionary<string, string> control = new Dictionary<string, string>();
}
