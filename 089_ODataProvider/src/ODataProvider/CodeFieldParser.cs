/*
 * Loads a code-list XML document into the MessageModel. Each Field start tag opens a new list
 * named by its Name attribute, and each Value tag adds its Code attribute to that list. The Field
 * end tag hands the list to model.AddCodeList and clears it.
 */
namespace ODataProvider
{
	internal sealed class CodeFieldParser : XmlDocumentReader
	{
		private MessageModel model = null;

		private string fieldName = null;

		private ObjectList2 codes = null;

		public CodeFieldParser(MessageModel model)
			: base(null, new object())
		{
			this.model = model;
		}

		public void ParseDocument(string path)
		{
			this.fieldName = null;
			this.codes = null;
			this.Ye();
			this.mm(false);
			this.JK(path);
		}

		public override void ra(string ns, string localName, string qualifiedName, bool isEmpty)
		{
			if (StringHelper.SQ(localName, "Field"))
			{
				this.codes = new ObjectList2();
				this.fieldName = this.JE("Name");
				return;
			}
			// Value tags are only handled inside an open Field, because codes is null between
			// fields.
			if (StringHelper.SQ(localName, "Value"))
			{
				this.codes.Add(this.JE("Code"));
			}
		}

		public override void rO(string ns, string localName, string qualifiedName, bool isEmpty)
		{
			if (StringHelper.SQ(qualifiedName, "Field"))
			{
				this.model.AddCodeList(this.fieldName, this.codes);
				this.fieldName = null;
				this.codes = null;
			}
		}
	}
}
