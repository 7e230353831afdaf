namespace OAuthClient
{
	/// <summary>
	/// TableXmlBuilder's names for the row writer of its base XmlStreamFlatten, which calls the same members by their
	/// readable names at the same places (the root step before the last flush, the open row, the pending rows, the
	/// column index): D HasParent, H() CurrentPath, i HasPendingRows, g GetColumnIndex, H(path, column, value)
	/// AddNamedValue, H(path, namespace, column, value) AddValueAt.
	/// </summary>
	internal partial class OutputFlattener
	{
		public bool D() { return this.HasParent(); }

		public string H() { return this.CurrentPath(); }

		public bool i() { return this.HasPendingRows(); }

		public HeaderCollection g() { return this.GetColumnIndex(); }

		public void H(string path, string column, string value) { this.AddNamedValue(path, column, value); }

		public void H(string path, string ns, string column, string value) { this.AddValueAt(path, ns, column, value); }
	}

	/// <summary>TableXmlBuilder's name for the rows that the last flush wrote (FlushedCount).</summary>
	internal partial class XmlStreamFlatten
	{
		protected internal int B { get { return this.FlushedCount; } set { this.FlushedCount = value; } }
	}
}
