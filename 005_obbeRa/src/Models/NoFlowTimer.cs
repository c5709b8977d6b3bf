/*
 * Picks a no-flow timer value from a configuration matrix whose keys "assetCapacity", "orderType"
 * and "assetType" each map to name/value pairs. An order type match wins, then a capacity range,
 * then an asset type match; if none applies, the result is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace obbeRa.Models
{
    public class NoFlowTimer
    {
        /// <summary>
        /// May be null, in which case every evaluation returns null.
        /// </summary>
        private readonly Dictionary<string, List<KeyValuePair<string, int>>> matrix;
        /// <summary>
        /// Used only as the timer for capacities below the lowest configured range start.
        /// </summary>
        private readonly int defaultTimer;

        public NoFlowTimer(Dictionary<string, List<KeyValuePair<string, int>>> matrix, int defaultTimer)
        {
            this.matrix = matrix;
            this.defaultTimer = defaultTimer;
        }

        public int? EvaluateNoFlowTimer(string assetType, string orderType, double tankCapacity)
        {
            int? rangeTimerSearch = null;
            int? assetTypeTimerSearch = null;
            int? orderTypeTimerSearch = null;

            if (matrix == null)
                return null;

            // Skipped when the capacity is zero or negative.
            if (matrix.TryGetValue("assetCapacity", out var ranges) && ranges.Any() && tankCapacity > 0)
            {
                // sort the ranges, according to the start-of-range number
                var rangesSorted = ranges.ToList().ConvertAll(c =>
                {
                    // Keys are range starts. A key that is not an integer is marked -1 and dropped
                    // below, and so is a literal "-1" key.
                    if(!int.TryParse(c.Key, out var res))
                        return new Tuple<int, int>(-1,-1);

                    return new Tuple<int, int>(res, c.Value);
                }).OrderBy(c=>c.Item1).ToList();

                // remove any invalid integer value that was passed to the timer matrix
                rangesSorted.RemoveAll(c => c.Item1 == -1);

                if (rangesSorted.Any())
                {

                    //ensure the first range starts at zero
                    if (rangesSorted.First().Item1 > 0)
                    {
                        // if the range doesn't start at zero, add the default timer value at the zero mark
                        rangesSorted.Insert(0, new Tuple<int, int>(0, this.defaultTimer));
                    }

                    // Each entry covers (start, next start], and the last one runs up to
                    // int.MaxValue. Example: {"500":30, "1000":45} with a default of 20 becomes
                    // [(0,20),(500,30),(1000,45)]; a capacity of 500 gives 20, 750 gives 30 and
                    // 5000 gives 45.
                    for (int i = 0; i < rangesSorted.Count; i++)
                    {
                        int start, end;
                        start = rangesSorted[i].Item1;

                        try
                        {
                            // Past the last entry the index throws, and the catch treats that
                            // range as open-ended.
                            end = rangesSorted[i + 1].Item1;
                        }
                        catch
                        {
                            end = Int32.MaxValue;
                        }

                        if (tankCapacity > start && tankCapacity <= end)
                        {
                            rangeTimerSearch = rangesSorted[i].Item2;
                            break;
                        }
                    }
                }
            }

            if (!string.IsNullOrEmpty(orderType) && matrix.TryGetValue("orderType", out var orderTimersList))
            {
                // Case-insensitive; the first matching entry wins.
                var orderTypeTimer = orderTimersList.FirstOrDefault(t => t.Key.Equals(orderType, StringComparison.OrdinalIgnoreCase));
                // FirstOrDefault returns a pair with a null key when nothing matches, and this
                // comparison detects that.
                if (!orderTypeTimer.Equals(default(KeyValuePair<string, int>)))
                {
                    orderTypeTimerSearch = orderTypeTimer.Value;
                }
            }

            if (matrix.TryGetValue("assetType", out var assetTypesList))
            {
                // A null assetType matches no entry.
                var assetTypeTimer = assetTypesList.FirstOrDefault(t => t.Key.Equals(assetType, StringComparison.OrdinalIgnoreCase));
                if (!assetTypeTimer.Equals(default(KeyValuePair<string, int>)))
                {
                    assetTypeTimerSearch = assetTypeTimer.Value;
                }
            }

            return orderTypeTimerSearch ?? rangeTimerSearch ?? assetTypeTimerSearch;
        }
    }
}
