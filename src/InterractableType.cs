/// <summary>
/// Kinds an IInterractable can report: a default, plus enemy, food and ally.
/// </summary>
public enum InterractableType
{
    _Default,
    Enemy,
    Food,
    Ally
}
