namespace Discovery.BusinessLogic.Models;

/// <summary>
/// Sort state of a grid column.
/// </summary>
public class FieldStateModel
{
    public enum SortState
    {
        None,
        ASC,
        DESC
    }
}
