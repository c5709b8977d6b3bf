namespace obbeRa.Models.ViewModels
{
    /// <summary>
    /// A map area the turn-by-turn navigator can download (ITurnByTurnManager).
    /// </summary>
    public class MapRegion
    {
    }

    /// <summary>
    /// The turn-by-turn navigator's answer to a map download or delete.
    /// </summary>
    public class MapDownloadResponse
    {
    }
}
