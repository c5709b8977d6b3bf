using System;
using System.Collections.Generic;

namespace obbeRa.Components.Comparers
{
    /// <summary>
    /// Compares (item, compartment, quantity) tuples on item and compartment only, the
    /// compartment ignoring case.
    /// </summary>
    public class GuidStringTupleEqualityComparerIgnoreCase : IEqualityComparer<Tuple<Guid, string, double>>
    {
        public bool Equals(Tuple<Guid, string, double> x, Tuple<Guid, string, double> y)
        {
            if (x == null || y == null)
                return x == y;
            return x.Item1 == y.Item1 && string.Equals(x.Item2, y.Item2, StringComparison.OrdinalIgnoreCase);
        }

        public int GetHashCode(Tuple<Guid, string, double> obj)
        {
            return obj.Item1.GetHashCode() ^ StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Item2 ?? "");
        }
    }
}
