// XmlStreamReader, the XML reader that SyncBlockParser (an ICatalogBuilder) reads an UPDATEGRAM's <sync> blocks with,
// held by no part: 087's twin SyncScriptParser reads the same blocks with 087's XmlTextParser, made with its event handler,
// and 088's XmlTextParser is that parser, made with its handler as an IEdiWriter. IEdiWriter and ICatalogBuilder hold the
// same twelve events in the same order with the same signatures (where both name the parameters, they agree: the
// namespace declaration's prefix and URI, the error's code and text, the entity's name and values), so the reader hands
// the parser an IEdiWriter that passes each event to the builder's event at the same place. Under SyncBlockParser's
// names, as 087's twin calls them: g() resets the parser (ResetParser: pending text flushed, state reset), D a
// "Name=value" setting (ApplyConfigString: the parser's ReadProperty), S the XML text (WriteString), o() the number of the
// current element's attributes, E(i) and a(i) the name and value of the i-th (from 0), o(name) a value by name, and the
// error position, I the line (087's lineNumber: one more than the newlines before the parser's place in the text) and
// a() the place (087's GetCharsetMode, its char position).
namespace DataAccess
{
	internal sealed class XmlStreamReader : XmlTextParser
	{
		private readonly System.Text.StringBuilder input = new System.Text.StringBuilder();

		public XmlStreamReader(ICatalogBuilder builder, object syncRoot) : base(new CatalogEvents(builder), syncRoot)
		{
		}

		public new void g()
		{
			FinishParsing();
		}

		public string D(string setting)
		{
			return ReadProperty(new SettingRequest(setting));
		}

		public void S(string text)
		{
			input.Append(text);
			AppendString(text);
		}

		public int o()
		{
			return GetAttributes().Count;
		}

		public string E(int index)
		{
			return ((HtmlAttribute)GetAttributes()[index]).C();
		}

		public string a(int index)
		{
			return ((HtmlAttribute)GetAttributes()[index]).f();
		}

		public string o(string name)
		{
			return GetAttributeValue(name);
		}

		public int I
		{
			get
			{
				int end = System.Math.Min(GetPosition(), input.Length);
				int line = 1;
				for (int i = 0; i < end; i++)
				{
					if (input[i] == '\n')
						line++;
				}
				return line;
			}
		}

		public new int a()
		{
			return GetPosition();
		}

		/// <summary>The parser's events (IEdiWriter) given to the builder's event at the same place.</summary>
		private sealed class CatalogEvents : IEdiWriter
		{
			private readonly ICatalogBuilder builder;

			public CatalogEvents(ICatalogBuilder builder)
			{
				this.builder = builder;
			}

			public void vL(string text) { builder.AppendText(text); }
			public void vI(string text) { builder.OnEndText(text); }
			public void XF(string uri, string localName, string qualifiedName, bool isEmpty) { builder.OnEndElement(uri, localName, qualifiedName, isEmpty); }
			public void vs(string uri) { builder.OnComment(uri); }
			public void yv(int code, string message) { builder.OnProcessingInstruction(code, message); }
			public void tB(string name, string[] values) { builder.OnDeclaration(name, values); }
			public void vj(string text) { builder.OnWhitespace(text); }
			public void vm(string text) { builder.OnCData(text); }
			public void vG(string text) { builder.OnEntityRef(text); }
			public void tK(string keyword, string text) { builder.OnAttribute(keyword, text); }
			public void Xm(string uri, string localName, string qualifiedName, bool isEmpty) { builder.OnStartElement(uri, localName, qualifiedName, isEmpty); }
			public void tt(string prefix, string uri) { builder.OnDocType(prefix, uri); }
		}
	}
}
