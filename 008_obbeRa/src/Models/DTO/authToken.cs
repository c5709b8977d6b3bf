using System;
using Newtonsoft.Json;

namespace obbeRa.Models.DTO
{
	/// <summary>
	/// Object passed to the server at the start of every operation.
	/// </summary>
	public class authToken
	{
		public string UserName;
		public string Password;
		public string CompanyCode;

		/// <summary>
		/// True if any one of the three credentials is null, empty or whitespace, not only when all
		/// of them are.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				return string.IsNullOrWhiteSpace(this.UserName) ||
				       string.IsNullOrWhiteSpace(this.Password) ||
				       string.IsNullOrWhiteSpace(this.CompanyCode);
			}
		}

		public Guid OrgRefId = Guid.Empty;
		public Guid UserRefId = Guid.Empty;
		/// <summary>
		/// Nullable unlike the other ids, so it can be serialized as null, though it starts as
		/// Guid.Empty.
		/// </summary>
		public Guid? DeviceRefId = Guid.Empty;

        /// <summary>
        /// Not filled by solneRenMsg.CreateMessage.
        /// </summary>
        public string CryptoKey;
	}
}
