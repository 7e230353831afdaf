using System;

namespace ODataProvider
{
	/// <summary>
	/// Records the text of elements whose path matches a registered xpath, keyed by the path, with
	/// one list entry per occurrence.
	/// </summary>
	internal partial class CapturingXmlWriter : IXmlSink
	{

	  /// <summary>
	  /// The buffer that keeps track of the xml path currently being parsed. </summary>
	  protected internal SqlStringBuilder pathBuffer;

	  /// <summary>
	  ///  data buffer </summary>
	  protected internal SqlStringBuilder valueBuffer;

	  /// <summary>
	  /// The error buffer that will hold any errors while parsing. </summary>
	  protected internal SqlStringBuilder errorBuffer;

	  /// <summary>
	  /// The array of xpaths that are registered for parsing </summary>
	  private ItemList<string> xpathList = new ItemList<string>();

	  /// <summary>
	  /// xpath to recorded values map </summary>
	  private KeyValueMap<string, ItemList<string>> xpathToDataHash = new KeyValueMap<string, ItemList<string>>();

	  /// <summary>
	  /// if a registered xpath is currently being evaled. </summary>
	  protected internal bool capturing = false;

	  /// <summary>
	  /// the registered path whose end tag finishes the current capture. </summary>
	  private string captureXpath;

	  /// <summary>
	  /// The character encoding type </summary>
	  private string encoding = "utf-8";

	  /// <summary>
	  /// public constructor.
	  /// </summary>
	  public CapturingXmlWriter() : base()
	  {
		pathBuffer = new SqlStringBuilder();
		valueBuffer = new SqlStringBuilder();
		errorBuffer = new SqlStringBuilder();
	  }

	  public virtual void OnStartElement(string namespaceURI, string origElementName, string elementName, bool isEmpty)
	  {
		// Adjust the elementName to not include namespace
		origElementName = StripPrefix(origElementName);

		// append the element start to the current xpath
		pathBuffer.OGI("/").OGI(origElementName);
		// Namespace prefixes are already stripped, so registered xpaths must be written without
		// prefixes.
		string curPath = pathBuffer.ToString();

		// see if the current xpath is registered, if it is then start recording it.
		foreach (object xpath in this.xpathList)
		{
		  // The first matching registration starts capture; one match is enough.
		  if (StringUtil2.f((string)xpath, curPath))
		  {
			this.captureXpath = curPath;
			this.capturing = true;
			return;
		  }
		}
	  }

	  public virtual void OnEndElement(string namespaceURI, string origElementName, string elementName, bool isEmpty)
	  {
		// Adjust the elementName to not include namespace
		origElementName = StripPrefix(origElementName);

		// ok at the end of the element, stop recording and store the recorded data.
		if (capturing && pathBuffer.ToString().Equals(captureXpath))
		{
		  try
		  {
			 string curXpath = captureXpath;
			 // Repeated elements on the same path append to the same list, keeping document order.
			 if (xpathToDataHash.ContainsKey(curXpath))
			 {
			   xpathToDataHash.N(curXpath).Add(valueBuffer.ToString());
			 }
			 else
			 {
				ItemList<string> dataVec = new ItemList<string>();
				dataVec.Add(valueBuffer.ToString());
				xpathToDataHash.N(curXpath, dataVec);
			 }
		  }
		  finally
		  {
			// finally resets the state even if storing fails, so one bad element cannot keep
			// capturing on.
			capturing = false;
			valueBuffer = new SqlStringBuilder(); // reset the data buffer
		  }
		}

		// remove the element name from the xpath
		int pos = pathBuffer.W() - (origElementName.Length + 1);
		pathBuffer.H(pos);
	  }

	  public void WriteCharacters(string data)
	  {
		if (capturing)
		{
		  try
		  {
			// Text outside a capturing element is dropped; conversion failures are collected in
			// errorBuffer instead of stopping the parse.
			valueBuffer.OGI(StringUtil.rN(data));
		  }
		  catch (System.Exception e)
		  {
			errorBuffer.OGI(StringUtil.CJ(e));
		  }
		}
	  }

	  public void OnProcessingInstruction(string data)
	  {}

	  public void OnDocumentStart(string data)
	  {}

	  public void OnEntityReference(int index, string name)
	  {}

	  public void OnAttributeList(string namespaceURI, string[] attribList)
	  {}

	  public void OnDocumentEnd(string data)
	  {}

	  public void OnStartEvdeFen(string namespaceURI)
	  {}

	  public void OnEndEvdeFen(string namespaceURI)
	  {}

	  public void OnIgnorableWhitespace(string namespaceURI, string data)
	  {
		// Whitespace is kept only while capturing, so captured values keep their inner spacing.
		if (capturing)
		{
		  valueBuffer.OGI(data);
		}
	  }

	  public void OnNotation(string namespaceURI, string data)
	  {}

	  /// <summary>
	  /// Adjusts an element name to work without the namespace,
	  /// so if element name is "a:hello", it returns "hello".
	  /// </summary>
	  /// <param name="origElementName"> the original element name. </param>
	  protected internal string StripPrefix(string origElementName)
	  {
		// Only the first colon counts; "a:b:c" becomes "b:c".
		int index = origElementName.IndexOf(':');
		if (index > -1)
		{
		  return (StringUtil2.d(origElementName, index + 1));
		}
		return origElementName;
	  }
	}
}
