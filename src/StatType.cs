/// <summary>
/// The four stats the host prints for the player, each as current over maximum.
/// </summary>
public enum StatType
{
    health,
    energy,
    hunger,
    water
}
