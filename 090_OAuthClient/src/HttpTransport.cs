/*
 * Json-dialect handler that drives a JsonItemParser. Initialize gives the parser its repeat paths,
 * aggregate value map and delimited link map. WriteRow applies element names and repeat-element
 * paths, and WriteChars feeds it text. Finish records the row count in resultCode before flushing.
 */
namespace OAuthClient
{
	partial class HttpTransport : CsvOperationBase2
	{
		public JsonItemParser recordWriter = null;

		public HttpTransport()
		{
		}

		public HttpTransport(MelmeTro.MIRORELContext a) : base(a)
		{
		}

		public HttpTransport(MelmeTro.MIRORELContext a, bool b) : base(a, b)
		{
		}

		public override void Reset()
		{
			base.Reset();
			recordWriter.SetCallback(errorState);
		}
			
		public override void WriteString(string a)
		{
			recordWriter.SetExpectedRoot(a);
		}

		/// <summary>
		/// The parser is built only when absent; the parameterless constructor never runs
		/// Initialize, so recordWriter stays null there.
		/// </summary>
		public override void Initialize(MelmeTro.MIRORELContext a)
		{
			if (recordWriter == null)
				recordWriter = new JsonItemParser(a);

			recordWriter.SetUseVectorItems(true);
			recordWriter.SetRepeatOrder(false);

			LoadSettings(a);

			// Exactly one path goes through AddRepeatPath; any other count, zero included, goes
			// through AddRepeatPaths.
			if (subRepeatPaths.yC() == 1)
			{
				recordWriter.AddRepeatPath(subRepeatPaths.bf(0));
			}
			else
			{
				recordWriter.AddRepeatPaths(subRepeatPaths);
			}

			recordWriter.SetValueMap(aggregates);
			recordWriter.SetLinkMap(delimitedFields);
		}

		/// <summary>
		/// Values that are not IItemReceiver, including null, are ignored.
		/// </summary>
		public override void WriteValue(object a)
		{
			if (a != null && a is IItemReceiver)
				recordWriter.SetItemSink((IItemReceiver)a);
		}

		public override void WriteRow()
		{
			if (repeatElementPaths.yC() == 1)
			{
				recordWriter.ApplySchemaPath(elements, repeatElementPaths.bf(0), true);
			}
			else
			{
                recordWriter.ConfigureParser(elements, repeatElementPaths, true);
            }
		}

		public override void WriteChars(char[] a, int b, int c)
		{
			recordWriter.ParseChars(a, b, c);
		}

		public override void Finish()
		{
			resultCode = recordWriter.GetRowCount();
			if (recordWriter != null)
			{
				recordWriter.FlushPending();
			}   
		}
		
	}
}
