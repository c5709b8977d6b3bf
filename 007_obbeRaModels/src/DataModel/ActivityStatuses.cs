/*
 * Enumerates four activity states; NotStarted is zero, so it is the default.
 */
using SQLite.Net.Attributes;
using obbeRa.Models.Interfaces;
using Newtonsoft.Json;

namespace obbeRa.Models.DataModel
{
    public enum ActivityStatuses
    {
        NotStarted,
        Started,
        Complete,
        Rejected
    }
}
