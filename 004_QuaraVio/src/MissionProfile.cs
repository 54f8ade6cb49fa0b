/// <summary>
/// Holds one key and value pair of strings, with no behaviour.
/// </summary>
public class MissionProfile
{
    public string key;
    public string value;
}
