using EvdeFen.Sql;

namespace OAuthClient
{
	// 087's JsonFormula
	/// <summary>
	/// When the first argument is a column, the parsed JSON is kept in per-row state under the
	/// lower-cased column name so several JSON functions on one column share one parse.
	/// </summary>
	internal sealed class JsonFormula : FormulaWithFunction
	{
		public JsonFormula(SqlFormulaColumn formatColumn, string functionName, SqlFunctions.ItemList<IFormula> parameters)
			: base(formatColumn, functionName, parameters)
		{
		}

		public override object Evaluate(FormulaEvaluationContext context, IResultSet rs)
		{
			if (ArgumentCount() <= 0)
			{
				return null;
			}
			IFormula i = GetArgument(0);
			if (i is ColumnFormula)
			{
				string text = ((ColumnFormula) i).ColumnNameLower();
				JsonParserState state = (JsonParserState) context.GetRowState(text);
				if (state == null)
				{
					string text2 = (string) i.Evaluate(context, rs);
					// An empty JSON text returns null and stores no state, so the next call parses
					// again.
					if (SqlFunctions.StringUtil2.ge(text2))
					{
						return null;
					}
					state = new JsonParserState();
					state.AddOption(text2);
					context.SetRowState(text, state);
				}
				IFunction function = GetFunction(context);
				// The parser replaces the first argument, so the function gets the navigator
				// instead of the raw text.
				arguments[0] = state.Parser;
				for (int j = 1; j < arguments.Length; j++)
				{
					arguments[j] = GetArgument(j).Evaluate(context, rs);
				}
				return function.Evaluate(CreateFunctionContext(context), arguments);
			}
			return base.Evaluate(context, rs);
		}

		// 087's JsonParserState (its parser 090's JsonParser)
		internal sealed class JsonParserState : IFlushable
		{
			public readonly JsonParser Parser = new JsonParser((IJsonHandler) null);

			internal static char[] TrimChars;

			public JsonParserState()
			{
				Parser.SetBuildDom(true);
				Parser.Config("CacheContent=False");
				Parser.Config("FireEventsOnBrackets=True");
				Parser.Config("StringProcessingOptions=1");
			}

			public void AddOption(string json)
			{
				Parser.D(json);
			}

            /// <summary>
            /// Flushing disposes the parser, so state must not be used after the row state is
            /// flushed.
            /// </summary>
            public void Flush()
            {
                Parser.Dispose();
            }
        }
	}

}
