namespace obbeRa.Models.DTO
{
	/// <summary>
	/// solneRenMsgobject packaged up in the 'msg' field.
	/// </summary>
	public class TransportMessage
	{
		/// <summary>
		/// The serialized body nests the envelope under a property named msg.
		/// </summary>
		public solneRenMsg msg { get; set; }
	}
}
