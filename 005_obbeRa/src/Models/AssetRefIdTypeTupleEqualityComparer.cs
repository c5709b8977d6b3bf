/*
 * Equality for AssetRefIdTypeTuple: two tuples are equal when they have the same Guid and the same
 * asset type, ignoring case.
 */
using System;
using System.Collections.Generic;

namespace obbeRa.Models
{
	public class AssetRefIdTypeTupleEqualityComparer : IEqualityComparer<AssetRefIdTypeTuple>
	{
		public bool Equals(AssetRefIdTypeTuple x, AssetRefIdTypeTuple y)
		{
			if (ReferenceEquals(x, y))
			{
				return true;
			}
			// Two nulls are equal; one null alone is not.
			if (x == null && y == null)
			{
				return true;
			}
			if (x == null || y == null)
			{
				return false;
			}

			return x.AssetRefId.Equals(y.AssetRefId) && x.AssetType.Equals(y.AssetType, StringComparison.OrdinalIgnoreCase);
		}

		public int GetHashCode(AssetRefIdTypeTuple obj)
		{
			// Upper-casing the joined text makes types that differ only in case hash alike, which
			// matches Equals.
			var code = $"{obj.AssetRefId}|{obj.AssetType}";

			return code.ToUpper().GetHashCode();
		}
	}
}
