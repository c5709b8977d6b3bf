/*
 * Customer record with name, account, address and map position, plus the IsLocal and CreditHold
 * flags.
 */
using System;

namespace obbeRa.Models.DTO
{
    /// <summary>
    /// A customer found by the server's customer search.
    /// </summary>
    public class CustomerDTO
    {
        /// <summary>
        /// This is the only member that CustomerDTOEqualityComparer compares and hashes.
        /// </summary>
        public Guid CustomerRefId { get; set; }
        public string Name { get; set; }
        public string AccountNumber { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public PositionDTO GeoLocation { get; set; }
        public bool IsLocal { get; set; }
        public bool CreditHold { get; set; }
    }
}
