/*
 * Declares map-region handling and navigation control: listing, downloading and deleting regions,
 * cancelling downloads or navigation, and exposing IsInitialized and HasMaps. It also extends
 * IDisposable for release.
 */
using obbeRa.Models.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace obbeRa.Services.Interfaces
{
    public interface ITurnByTurnManager : IDisposable
    {
        bool IsInitialized { get; }
        bool HasMaps { get; }
        Task<List<MapRegion>> GetMapRegionList();
        MapDownloadResponse DeleteMap(MapRegion mapRegion);
        Task<MapDownloadResponse> DownloadMaps(List<MapRegion> mapRegions);
        void CancelDownload(IEnumerable<string> mapRegions);
        void CancelNavigation();
    }
}
