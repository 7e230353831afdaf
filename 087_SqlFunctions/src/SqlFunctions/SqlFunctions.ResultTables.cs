using System;
using System.Dynamic;
using System.Data.Common;
using System.Data.CData.Connect;
using System.Runtime.CompilerServices;

namespace SqlFunctions {
	/// <summary>
	/// Represents a table within a result set.
	/// </summary>
	internal class ResultTable {
		/// <summary>
		/// Maps a section name to its position in sections; the constructor registers the default
		/// section under the empty name.
		/// </summary>
		private TypedHashtable<string, int> sectionIndex = new TypedHashtable<string, int>();
		private TypedList<ResultSection> sections = new TypedList<ResultSection>();
		public ResultTable() {
			// Put must read the count before Add runs, so the default section maps to index 0.
			sectionIndex.Put("", sections.GetCount());
			sections.Add(new ResultSection(null));
		}
	}

	internal sealed class ResultSection {
		private string tableName;
		private TypedHashtable<string, int> columns = new TypedHashtable<string, int>();
		private TypedList<ResultField> fields = new TypedList<ResultField>();
		public ResultSection(string tableName) {
			this.tableName = tableName;
		}
	}

	internal class RowLoader : IStatementSink {
		private string templateTable;
		protected internal ConnectionProperties session;
		protected internal SynchronizedHashtable columnMap;
		protected internal ObjectList Values;
		private bool writeNextRow;
		private bool generatedHeader;
		private int rowCount;
		private ITextTransform nameTransform;

		protected internal bool LowerCaseNames;
		public ProviderException LastError;
		/// <summary>
		/// Each call appends one field value; Finish consumes the collected values as one row.
		/// </summary>
		public void Execute(string value) {
			Values.Add(value);
		}
		public virtual void Finish() {
			// The first row builds the column map and is not loaded unless the header is
			// generated, in which case it is loaded as data.
			if (!BuildColumnMap()) {
				if (writeNextRow) {
					// The running number is appended last, matching the "rows@next" column placed
					// after all real columns.
					Values.Add("" + (++rowCount));
				}
				try {
					DataRow2 row = session.Bg();
					row.SetDirty(true);
					row.SetAttributes(columnMap);
					row.SetValues(Values);
					session.BW();
				} catch (ProviderException e) {
					LastError = e;
				}
			}
			// Values is reset even when loading failed, so a failed row never leaks into the next
			// one.
			Values = new ObjectList();
		}
		protected internal bool BuildColumnMap() {
			if (columnMap == null) {
				columnMap = new SynchronizedHashtable();
				int k = 0;
				foreach (object g in Values) {
					string b = g.ToString();
					if (LowerCaseNames) {
						b = b.ToLower();
					}
					if (nameTransform != null) {
						b = nameTransform.Transform(b);
					}
					if (generatedHeader) {
						// A generated header discards the text and names columns by position: the
						// third column becomes "Col2".
						b = "Col" + k;
					}
					if (templateTable != null) {
						// The prefix is applied after every other rule, so it is never lowercased
						// or transformed.
						b = templateTable + b;
					}
					columnMap.Put(b, (object)(k++));
				}
				if (writeNextRow) {
					columnMap.Put("rows@next", (object)k);
				}
				return !generatedHeader;
			}
			return false;
		}
	}

	/// <summary>
	/// Parses fixed-width and delimited fields.
	/// </summary>
	internal class FixedWidthParser : ITextWriter {
		private readonly IStatementSink sink;
		private readonly int[] widths;
		private int fieldCount;
		private readonly TextBuilder buffer;

		private bool rowEnded;
		private bool trim;

		public void WriteBuffer(char[] a) {
			WriteCharRange(a, 0, a.Length);
		}
		public void WriteCharRange(char[] a, int b, int c) {
			for (int d = b; d < b + c; d++) {
				Put(a[d]);
			}
		}
		public void Flush() {
			buffer.n(0);
			fieldCount = 0;
			rowEnded = false;
		}
		public void Finish() {
			if (buffer.P() > 0) {
				AddField();
			}
			if (!rowEnded) {
				EndRow();
			}
		}
		private void AddField() {
			string a = buffer.ToString();
			if (trim) {
				a = a.Trim();
			}
			sink.Execute(a);
			buffer.n(0); //setLength
			fieldCount++;
		}
		private void AddEmptyField() {
			sink.Execute(null);
			fieldCount++;
		}
		private void EndRow() {
			sink.Finish();
			fieldCount = 0;
			rowEnded = true;
		}
		private void Put(char a) {
			// A carriage return followed by a line feed ends only one row because rowEnded is
			// still set.
			if ((a == '\n') || (a == '\r')) {//if it is /n or /r
				if (!rowEnded) {//And the row has not ended yet
					if (fieldCount < widths.Length) {
						AddField();//add data
					}
					EndRow();//go to next line
				}//consecutive newlines are skipped
			} else {//it is not \n or \r
				if (fieldCount < widths.Length) {
					rowEnded = false;
					// A zero width marks a delimited field: the delimiter character ends it with a
					// null value and the character itself is not stored.
					if (widths[fieldCount] == 0) {//belongs to a delimited
						AddEmptyField();//End delimited
						if (fieldCount < widths.Length) {
							buffer.oS(a);//Append...
							return;
						}
					} else {//belongs to a Width field (possibly missing)
						if (buffer.P() < widths[fieldCount]) {//is less than width
							buffer.oS(a);//put char
						} else {
							AddField();//add Data
							if (fieldCount < widths.Length) {
								buffer.oS(a);
							}
						}
					}
				}
			}//end it is not \n or \r
		}//end of put
	}
}
