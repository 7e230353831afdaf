/*
 * Turns a source of extra-info name/value pairs into one brace-delimited text object, and parses
 * such text back into a flat list of names and values. The builder and the reader are kept in
 * fields and reused on every call, so calls on one instance must not overlap.
 */
using System;
using System.Xml.Schema;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Security.Cryptography.X509Certificates;
using EvdeFen.Sql.SIS.Value;
using EvdeFen.Sql;
using EvdeFen.Sql.SIS;
using EvdeFen.Sql.SIS.Oper;
namespace ODataProvider
{
	internal sealed class MetadataFormatter
	{
		private SqlStringBuilder builder;

		private JsonReader reader;

		/// <summary>
		/// Values that are null are skipped, and a comma goes before every pair after the first.
		/// Null info gives null, and so does info with no written pair, because the closing brace
		/// is added only when something was written.
		/// </summary>
		public string FormatExtraInfo(EvdeFen.Sql.IExtraInfo info)
		{
			if(info == null)
			{
				return null;
			}

			if(builder == null)
			{
				builder = new SqlStringBuilder(100);
			}
			else
			{
				builder.C(0);
			}

			builder.OGI('{');
			string[] names = info.ListExtraInfoNames();
			for(int index = 0; names != null && index < names.Length; index++)
			{
				string name = names[index];
				string value = info.GetExtraInfo(name);
				if(value != null)
				{
					if(builder.W() > 1)
					{
						builder.OGI(',');
					}

					StringUtil.TU(name, true, builder);
					builder.OGI(':');
					StringUtil.TU(value, true, builder);
				}
			}

			if(builder.W() > 1)
			{
				builder.OGI('}');
				return builder.ToString();
			}

			return null;
		}

		/// <summary>
		/// The result alternates names and values; for example, two rows give [name1, value1,
		/// name2, value2]. An error recorded by the collector is thrown only after the whole text
		/// has been fed in. Text for which StringUtil.Nm is true gives null.
		/// </summary>
		public System.Collections.Generic.IList<string> ParseQuery(string text)
		{
			if(StringUtil.Nm(text))
			{
				return null;
			}

			if(reader == null)
			{
				reader = new JsonReader();
				reader.X(false);
				reader.N("CacheContent=false");
				reader.N("FireEventsOnBrackets=false");
				reader.N("StringProcessingOptions=3");
			}
			else
			{
				reader.E();
			}

			MetadataFormatter.ResultCollector collector = new MetadataFormatter.ResultCollector();
			reader.o(collector);
			reader.d(text);
			System.Exception error = collector.GetError();
			if(error != null)
			{
				throw error;
			}

			return collector.GetResults();
		}

		/// <summary>
		/// BeginRow records the row name and clears the buffer, AppendText adds text to it, and
		/// EndRow appends the name and then the buffered text. A row that starts without text
		/// therefore yields an empty value.
		/// </summary>
		internal sealed class ResultCollector : IParserCallbacks, IFeedFilter
		{
			private readonly System.Collections.Generic.IList<string> results;

			private readonly SqlStringBuilder valueBuilder;

			private System.Exception error;

			private string currentName;

			public ResultCollector()
			{
				results = new System.Collections.Generic.List<string>();
				valueBuilder = new SqlStringBuilder(100);
			}

			public System.Exception GetError()
			{
				return error;
			}

			public System.Collections.Generic.IList<string> GetResults()
			{
				return results;
			}

			public void AppendText(string text)
			{
				valueBuilder.OGI(text);
			}

			public void Fk()
			{
			}

			public void EndRow(string name)
			{
				results.Add(currentName);
				results.Add(valueBuilder.ToString());
			}

			/// <summary>
			/// Keeps only the message, and a later error replaces an earlier one.
			/// </summary>
			public void SetError(int code, string message)
			{
				error = new System.Exception(message);
			}

			public void br(string text)
			{
			}

			public void bV(string text)
			{
			}

			public void Fp()
			{
			}

			public void BeginRow(string name)
			{
				currentName = name;
				valueBuilder.C(0);
			}
		}
	}
}
