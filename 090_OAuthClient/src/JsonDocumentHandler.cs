/*
 * JsonDocument-dialect handler built on a JsonStreamFlatten2 builder. Initialize loads settings
 * and creates the builder. WriteRow gives it the repeat paths and then the element map, and
 * WriteChars, Finish and GetResultName forward to the builder.
 */
namespace OAuthClient
{
	class JsonDocumentHandler : CsvOperationBase2
	{
		public JsonStreamFlatten2 documentBuilder = null;

		public JsonDocumentHandler()
		{
		}

		public JsonDocumentHandler(MelmeTro.MIRORELContext a) : base(a)
		{
		}

		public override void Reset()
		{
			base.Reset();
			documentBuilder.SetListener(errorState);
		}			

		public override void WriteString(string a)
		{
			((JsonStreamCore)documentBuilder).SetMarkup(a);
		}

		public override void Initialize(MelmeTro.MIRORELContext a)
		{
			LoadSettings(a);
			// Created only when absent, so a builder set before Initialize is kept.
			if (documentBuilder == null)
				documentBuilder = new JsonStreamFlatten2(a);
            repeatElementPaths.B(subRepeatPaths);
		}

		/// <summary>
		/// Only an IContextReceiver is accepted; the cast to JsonStream selects that type's
		/// SetItemSink.
		/// </summary>
		public override void WriteValue(object a)
		{
			if (a != null && a is IContextReceiver)
				((JsonStream)documentBuilder).SetItemSink((IContextReceiver)a);
		}

		/// <summary>
		/// Each aggregate key and its value are handed to elements.t before elements becomes the
		/// value map, so aggregate mappings reach the builder through the element map and stay in
		/// elements on later calls.
		/// </summary>
		public override void WriteRow()
		{
			documentBuilder.ParseFragment(repeatElementPaths);
			if (aggregates.c() > 0)
			{
				AttributeEnumerator e_ = this.aggregates.E();
				while (e_.nwb())
				{
					string key = (string)e_.nwm();
					string text = (string)this.aggregates.k(key);
					this.elements.t(key, text);
				}
			}

			this.documentBuilder.SetValueMap(elements);
		}

		public override void WriteChars(char[] a, int b, int c)
		{
			documentBuilder.q(a, b, c);
		}

		public override void Finish()
		{
			if (documentBuilder != null)
			{
				documentBuilder.FinishParsing();
			}
		}

		public override string GetResultName()
		{
			return documentBuilder.GetPageValue();
		}
	}
}
