/// <summary>
/// Five actions a task can name: eat, kill, save, reach and bring.
/// </summary>
public enum TaskAction
{
    Eat,
    Kill,
    Save,
    Reach,
    Bring
}
