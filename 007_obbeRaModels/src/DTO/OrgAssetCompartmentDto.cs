/*
 * One compartment of an asset: its id, a bulk flag and its maximum volume.
 */
using System;

namespace obbeRa.Models.DTO
{
    public class OrgAssetCompartmentDto
    {
        public string CompartmentId { get; set; }
        public bool IsBulk { get; set; }
        public double MaxVolume { get; set; }
    }
}
