/*
 * Two static tables of slash-separated paths where an error message or an error code can sit in a
 * parsed response: JSON forms under /json, and XML forms rooted at error, entry or feed.
 */
namespace ODataProvider
{
	internal class ErrorPathTable
	{
		public static string[] ErrorMessagePaths = new string[15]
		{
			"/json/errorMessage",
			"/json/odata.error/message/value",
			"/json/odata.error/innererror/value",
			"/json/odata.error/innererror/message",
			"/json/error/message",
			"/json/error/innererror/internalexception/message",
			"/json/error/innererror/value",
			"/json/error/innererror/message",
			"/json/error/message/value",
			"/error/message",
			"/error/innererror/message",
			"/entry/content/properties/error/message",
			"/entry/content/properties/error/innererror/message",
			"/feed/error/message",
			"/feed/error/innererror/message"
		};

		/// <summary>
		/// Code paths cover only the JSON forms and the bare error element; none lie under entry or
		/// feed.
		/// </summary>
		public static string[] ErrorCodePaths = new string[7]
		{
			"/json/errorHttpCode",
			"/json/odata.error/code",
			"/json/error/code",
			"/json/error/error_code",
			"/error/code",
			"/error/innererror/code",
			"/error/error_code"
		};
	}
}
