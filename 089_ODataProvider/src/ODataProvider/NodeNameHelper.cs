using System;

namespace ODataProvider
{
  /// <summary>
  /// This class handle the XPath mutation to make single element occurrences
  /// output as an array.
  /// </summary>
	internal class NodeNameHelper
	{

	  /// <summary>
	  /// Wildcard marker used as the last step of an xpath. </summary>
	  public static string WildcardName = "%";

	  public static string GetNodeName(string xPath, string escapeMarker, bool makeSingleElementsArrays)
	  {
		return GetSuffixedName(xPath, escapeMarker, makeSingleElementsArrays, false);
	  }

	  public static string GetSuffixedName(string xPath, string escapeMarker, bool makeSingleElementsArrays, bool createPathWithDummyParentElement)
	  {
		return ResolveNodeName(xPath, escapeMarker, makeSingleElementsArrays, createPathWithDummyParentElement, WildcardName);
	  }

	  public static string ResolveNodeName(string xPath, string escapeMarker, bool makeSingleElementsArrays, bool createPathWithDummyParentElement, string escapeValue)
	  {
		// With no slash, LastIndexOf returns -1 and the whole path is the element.
		int lastSlashIndex = xPath.LastIndexOf('/');
		string element = StringUtil2.d(xPath, lastSlashIndex + 1);
		// For "/a/b/%" with the flag set, the wildcard step is dropped and "b" is returned, or "b"
		// + marker + "child" when the dummy parent is asked for.
		if (makeSingleElementsArrays && element.Equals(escapeValue))
		{
		  xPath = StringUtil2.d(xPath, 0, lastSlashIndex);
		  lastSlashIndex = xPath.LastIndexOf('/');
		  element = StringUtil2.d(xPath, lastSlashIndex + 1);
		  if (createPathWithDummyParentElement)
		  {
			element = element + escapeMarker + "child";
		  }
		}
		return element;
	  }
	}
}
