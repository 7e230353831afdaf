using System.Collections;

namespace DataAccess
{
	internal static partial class DictionaryUtil
	{
		/// <summary>An enumerator over a collection's items: SshTransport walks its open channels with it after a key exchange.</summary>
		public static IEnumerator C(ICollection items) { return items.GetEnumerator(); }
	}
}
