/*
 * Groups a byte array, a string and a MetadataRequest as plain mutable fields.
 */
namespace ODataProvider
{
	internal sealed class ResponsePayload
	{
		internal byte[] Data;

		internal string Text;

		internal MetadataRequest Source;

		public ResponsePayload()
		{
		}
	}
}
