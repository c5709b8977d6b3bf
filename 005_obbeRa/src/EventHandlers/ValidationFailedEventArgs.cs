/*
 * Event data for a failed validation, holding its message; the derived test-failure type adds the
 * name of the failing test.
 */
namespace obbeRa.EventHandlers
{
	public class ValidationFailedEventArgs
	{
		public ValidationFailedEventArgs(string message)
		{
			Message = message;
		}

		public string Message { get; protected set; }
	}

	public class TestFailedEventArgs : ValidationFailedEventArgs
	{
		public TestFailedEventArgs(string testName, string message) : base(message)
		{
			TestName = testName;
		}

		public string TestName { get; protected set; }
	}
}
