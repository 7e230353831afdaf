using System.Xml;

namespace SqlFunctions
{
	// IJsonNavigator's path test, which ResponseParser.cs calls.
	internal partial class IJsonNavigator
	{
		/// <summary>Whether the path reaches a node (the current node stays).</summary>
		public bool HasPath(string path)
		{
			return this.Resolve(path) != null;
		}
	}

	internal partial class JsonNavigator
	{
		// IJsonNavigator.HasPath (ResponseParser asks it before it moves to the path with G)
		public bool H(string path) { return this.HasPath(path); }
	}

	internal partial class XmlNavigator
	{
		// whether the path reaches a node of the document (ResponseParser asks it before it moves there with tv)
		public bool Matches(string path) { return this.document != null && Resolve(this.document, path) != null; }

		// Matches
		public bool ts(string path) { return this.Matches(path); }

		// the current element's attribute (ResponseParser's "path@attr" message paths)
		public string tQ(string name)
		{
			XmlElement element = this.current as XmlElement;
			return element == null ? "" : element.GetAttribute(name);
		}
	}

	internal partial class ExecutionError
	{
		// the matched retry rule's settings taken by the error made from the answer (ResponseParser: a rule's path, value,
		// retries, wait and match mode, which SqlWriteCommand's retry reads back with a())
		public void f(ExecutionError rule)
		{
			this.path = rule.path;
			this.value = rule.value;
			this.maxRetries = rule.maxRetries;
			this.waitMillis = rule.waitMillis;
			this.matchMode = rule.matchMode;
		}
	}
}
