/*
 * Reads a code-list XML file into the shared SchemaState. Each Field element starts a fresh list
 * named by its Name attribute, each Value adds its Code attribute, and the Field end tag stores
 * the list under that name.
 */
namespace DataAccess
{
	internal sealed class CodeListParser : XmlTextParser
	{
		private SchemaState schema;

		private ObjectList3 codes;

		private string fieldName;

		public CodeListParser(SchemaState state) : base(null, new object())
		{
			this.schema = state;
		}

		public void ParseCodeList(string path)
		{
			this.fieldName = null;
			this.codes = null;
			this.Finish();
			this.SetBuildDom(false);
			this.ParseFile(path);
		}

		public override void OnStartElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			if (StringUtil2.Gd(localName, "Field"))
			{
				this.codes = new ObjectList3();
				this.fieldName = this.GetAttributeValue("Name");
				return;
			}
			if (StringUtil2.Gd(localName, "Value"))
			{
				// A Value outside any Field finds codes null, and Add then throws.
				this.codes.Add(this.GetAttributeValue("Code"));
			}
		}

		public override void OnEndElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			if (StringUtil2.Gd(qualifiedName, "Field"))
			{
				this.schema.AddCodeList(this.fieldName, this.codes);
				this.fieldName = null;
				this.codes = null;
			}
		}
	}
}
