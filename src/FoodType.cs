/// <summary>
/// Four values, two for food and two for water, each single or endless.
/// </summary>
public enum FoodType
{
    FoodSingle,
    FoodEndless,
    WaterSingle,
    WaterEndless
}
