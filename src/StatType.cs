public enum StatType
{
    health,
    energy,
    hunger,
    water,
    HealthPoints = health
}
