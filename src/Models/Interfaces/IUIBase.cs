namespace DorraRo.Models.Interfaces
{
    /// <summary>
    /// Marks a model that a list shows with its own UI state.
    /// </summary>
    public interface IUIBase
    {
    }
}
