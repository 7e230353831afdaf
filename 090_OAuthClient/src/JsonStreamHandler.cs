/*
 * JsonStream-dialect handler and base of the flat and table variants. Initialize loads settings
 * and keeps a builder a subclass has already set or picks one. WriteRow sets the repeat paths and
 * the element value map before text arrives through WriteChars.
 */
namespace OAuthClient
{
	partial class JsonStreamHandler : CsvOperationBase2
	{
		public JsonStream resultBuilder = null;

		public JsonStreamHandler()
		{
		}

		public JsonStreamHandler(MelmeTro.MIRORELContext a) : base(a)
		{
		}

		public override void Reset()
		{
			base.Reset();
			this.resultBuilder.SetListener(errorState);
		}

		public override void WriteString(string a)
		{
			resultBuilder.SetMarkup(a);
		}

		public override void Initialize(MelmeTro.MIRORELContext a)
		{
			LoadSettings(a);
			// With aggregates.c() zero, a plain JsonStream is used; otherwise a JsonStreamFlatten2
			// is used and also gets aggregates as its value map below.
			if (resultBuilder == null)
				resultBuilder = (aggregates.c() == 0) ? new JsonStream(a) : new JsonStreamFlatten2(a);
            repeatElementPaths.B(subRepeatPaths);

			if (aggregates.c() > 0)
				resultBuilder.SetValueMap(aggregates);
		}

		public override void WriteValue(object a)
		{
			if (a != null && a is IContextReceiver)
				resultBuilder.SetItemSink((IContextReceiver)a);
		}

		public override void WriteRow()
		{
			resultBuilder.ParseFragment(repeatElementPaths);
			resultBuilder.SetValueMap(elements);
		}

		public override void WriteChars(char[] a, int b, int c)
		{
			resultBuilder.q(a, b, c);
		}

		public override void Finish()
		{
			if (resultBuilder != null)
			{
				resultBuilder.FinishParsing();
			}
		}

		public override string GetResultName()
		{
			return resultBuilder.GetPageValue();
		}
	}
}
