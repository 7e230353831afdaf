/*
 * Keeps the begin and end armor lines for CMS text as byte arrays built from fixed strings.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace SqlFunctions
{
  /// <summary>Holds the CMS armor markers.</summary>
    internal sealed class CmsMarkers
    {
		/// <summary>
		/// Both markers are static, so every caller shares these same two arrays.
		/// </summary>
		public static byte[] BeginMarker = ByteUtility.vL("-----BEGIN CMS-----");
		public static byte[] EndMarker = ByteUtility.vL("-----END CMS-----");
		
		private bool isEnabled = true;
		private ParameterSet2 parameters = new ParameterSet2();
    }
}
