namespace Ralbevel.Exceptions
{
    /// <summary>
    /// What went wrong with a component.
    /// </summary>
    public enum ActionType
    {
        RequiredComponentMissing
    }
}
