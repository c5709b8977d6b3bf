namespace obbeRa.Models.Interfaces
{
    /// <summary>
    /// Marks the line-item view models whose edits are saved with their stop.
    /// </summary>
    public interface ICanSaveLineItems
    {
    }
}
