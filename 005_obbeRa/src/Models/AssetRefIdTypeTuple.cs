/*
 * Immutable pair of an asset reference Guid and an asset type string.
 */
using System;

namespace obbeRa.Models
{
	public class AssetRefIdTypeTuple
	{
		public AssetRefIdTypeTuple(Guid assetRefId, string assetType)
		{
			AssetRefId = assetRefId;
			AssetType = assetType;
		}

		public Guid AssetRefId { get; }
		public string AssetType { get; }
	}
}
