/*
 * Enumerates four load states; NotStarted is zero and thus the default.
 */
using SQLite.Net.Attributes;
using Newtonsoft.Json;

namespace obbeRa.Models.DataModel
{
    public enum LoadStatuses
    {
        NotStarted,
        Started,
        Loaded,
        Rejected
    }
}
