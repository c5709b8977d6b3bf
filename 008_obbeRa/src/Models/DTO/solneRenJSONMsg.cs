using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace obbeRa.Models.DTO
{
	/// <summary>
	/// The json data packaged in the 'd' field of the
	/// JSON that is returned from a WCF service call.
	/// </summary>
	public class JsonReturnMsg
	{
		/// <summary>
		/// WCF wraps JSON results in a property named d, so deserialization must go through this
		/// wrapper.
		/// </summary>
		public JsonReturnData d { get; set; }
	}

	public class JsonReturnData
	{
		public authToken authToken { get; set; }

        public string status { get; set; }

		/// <summary>
		/// DateTime is a value type and is never null, so this setting only matters on input; a
		/// missing value leaves DateTime.MinValue.
		/// </summary>
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public DateTime clockTimeInUTC { get; set; }

		/// <summary>
		/// Values are left untyped and must be converted by each caller for its opcode.
		/// </summary>
		public Dictionary<string, object> messageData { get; set; }
	}
}
