/// <summary>
/// A [Serializable] class that declares no members.
/// </summary>
[System.Serializable]
public class MissionParseKeyValuePairs
{
}
