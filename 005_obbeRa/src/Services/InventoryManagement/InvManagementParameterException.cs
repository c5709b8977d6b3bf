/*
 * Exception that records which parameter failed a check. Both constructors store the name, and the
 * second also keeps the exception that caused it.
 */
using System;

namespace obbeRa.Services.InventoryManagement
{
	public class InvManagementParameterException : Exception
	{
		private string _parameterName;

		public InvManagementParameterException(string message, string parameter) : base(message)
		{
			this._parameterName = parameter;
		}

		public InvManagementParameterException(string message, string parameter, Exception innerException) : base(message, innerException)
		{
			this._parameterName = parameter;
		}

		public string ParameterName
		{
			get { return _parameterName; }
		}
	}
}
