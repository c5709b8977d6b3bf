/*
 * Equality rules for hash-based collections and LINQ calls such as Distinct: asset readings match
 * on AssociatedObjectRefId plus Comment, and customers match on CustomerRefId alone. Both Equals
 * methods treat two nulls as equal and a single null as unequal.
 */
using System;
using System.Collections.Generic;
using obbeRa.Models.DataModel;
using obbeRa.Models.DTO;

namespace obbeRa.Services
{
    /// <summary>
    /// Meter-block readings of one detail are the same block when their text is the same.
    /// </summary>
    public class MeterBlockEqualityComparer : IEqualityComparer<AssetReading>
    {
        public bool Equals(AssetReading x, AssetReading y)
        {
            if (x == null || y == null)
                return x == y;
            return x.AssociatedObjectRefId == y.AssociatedObjectRefId && x.Comment == y.Comment;
        }

        public int GetHashCode(AssetReading obj)
        {
            // A null Comment hashes like an empty one, while Equals still tells null and empty
            // apart; that only produces a hash collision between the two.
            return obj.AssociatedObjectRefId.GetHashCode() ^ (obj.Comment ?? "").GetHashCode();
        }
    }

    public class CustomerDTOEqualityComparer : IEqualityComparer<CustomerDTO>
    {
        public bool Equals(CustomerDTO x, CustomerDTO y)
        {
            if (x == null || y == null)
                return x == y;
            return x.CustomerRefId == y.CustomerRefId;
        }

        public int GetHashCode(CustomerDTO obj)
        {
            return obj.CustomerRefId.GetHashCode();
        }
    }
}
