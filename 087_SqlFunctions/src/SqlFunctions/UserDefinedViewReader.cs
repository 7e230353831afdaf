/*
 * Reads and writes a file of named queries in JSON form. Read parses the file through an
 * IJsonNavigator that calls back into the reader. StartElement and EndElement track the depth;
 * text at depth 3 is gathered, a depth-3 query element sets the current query, and each depth-2
 * element end adds its name with that query. MoveNext, GetQuery and GetCurrentValue then step
 * through the pairs. UserDefinedViewWriter buffers entries in the same layout and saves them in
 * EndWrite. Both share one ReaderSession per path: the reader brackets Read with f and b, the
 * writer BeginWrite and EndWrite with L and X.
 */
using System;

namespace SqlFunctions
{
	sealed partial class UserDefinedViewReader : ViewReaderBase, IJsonHandler, ICharWriter
	{
		int depth;
		IJsonNavigator navigator;

		public UserDefinedViewReader(string path, EvdeFen.Sql.ILogger logger) : base (path, logger)
		{
			FilePath = path;
		}
 
		public void Read () 
		{
			ReaderSession mutex = GetSession();
			try 
			{
				mutex.f();
				if (navigator == null)
				{
					navigator = new IJsonNavigator((IJsonHandler)this);
					navigator.m("StringProcessingOptions=3");
				}

				// Each Read starts from empty lists and index -1, so MoveNext must run before the
				// first entry is read.
				index = -1;
				count = 0;
				depth = 0;
				fields = new ItemList<string> ();
				values = new ItemList<string> ();
				try 
				{
					navigator.u(FilePath);
					navigator.w();
				}
				catch (Exception)
				{
					throw ErrorFactory2.d ("UserDefinedViewReader", "Unable to read from the file.");
				}
				finally
				{
					// The navigator is disposed and cleared after every parse, whether it
					// succeeded or failed. The next Read builds a new one, and WriteChars stops
					// forwarding in the meantime.
					if (navigator != null)
					{
						navigator.Dispose();
						navigator = null;
					}
				}
			
				// count is the number of entries collected, and it bounds MoveNext.
				count = fields.CM();
			}
			finally 
			{
				// The session is released even when parsing throws.
				mutex.b();
			}
		}

		public bool MoveNext () 
		{
			if (fields == null)
			{
				return false;
			}
			// index stops at count - 1; with three entries MoveNext succeeds three times and
			// leaves index at 2.
			if (index >= count - 1)
			{
				return false;
			}
			index++;
			return true;
		}

		public string GetQuery()
		{
			if (fields == null)
			{
				return null;
			}
			return fields.hx(index);
		}

		public string GetCurrentValue() 
		{
			if (values == null)
			{
				return null;
			}
			return values.hx(index);
		}

		public void AppendQueryText(string text) 
		{
			// Only text at the third level is kept; text from other levels is dropped.
			if (depth == 3)
				text_.oS(text);
		}

		public void EndElement(string name)
		{
			// The switch runs before depth is decremented, so it sees the depth of the element
			// being closed.
			switch (depth)
			{
				case 2:
					// The entry takes whatever query the most recent depth-3 query element stored.
					AddEntry(name, query);
					break;
				case 3:
					if (StringUtil2.ch("query", name))
					{
						query = text_.ToString();
						text_.n(0);
					}
					break;
			}
			depth--;
		}

		public void OnIndexedValue (int position, string value) 
		{
		}

		public void OnStringValue (string value) 
		{
		}

		public void OnPropertyName (string name)
		{
		}

		public void OnStartObject ()
		{
		}

		public void OnEndObject () 
		{
		}

		public void StartElement (string name) 
		{
			depth++;
			// Clearing the buffer at every element start keeps text from an earlier element out of
			// the next one.
			text_.n(0);
		}

		public void WriteChars (char[] cbuf, int start, int length) 
		{
			if (navigator != null)
				navigator.L(cbuf, start, length);
		}

		private void AddEntry (string name, string value) 
		{
			fields.Add (name);
			values.Add (value);
		}

		private TextBuilder text_ = new TextBuilder ();

		private int index = - 1;

		private ItemList<string> fields;

		private ItemList<string> values;

		private string query;

		private int count;
	}

	class ViewReaderBase
	{
		private static TypedHashtable<string, ReaderSession> sessions = new TypedHashtable<string,ReaderSession> ();

		protected internal string FilePath;
		protected internal EvdeFen.Sql.ILogger Logger;

		/// <summary>
		/// Sessions live in a static table keyed by StringUtil2.QD of the path, so every reader and
		/// writer with the same key shares one ReaderSession. The first call for a key creates it.
		/// </summary>
		protected internal ReaderSession GetSession() 
		{
			string key = StringUtil2.QD(FilePath, true);
			ReaderSession mutex;
			if (sessions.ContainsKey(key))
				mutex = sessions.Get(key);
			else 
			{
				mutex = new ReaderSession(0, key);
				sessions.Put (key, mutex);
			}
			return mutex;
		}

		public ViewReaderBase (string path, EvdeFen.Sql.ILogger logger)
		{
			FilePath = path;
			Logger = logger;
		}
	}

	sealed class UserDefinedViewWriter : ViewReaderBase
	{
		internal TextBuilder Buffer;

		public UserDefinedViewWriter (string path, EvdeFen.Sql.ILogger logger) : base (path, logger)
		{
		}

		public void BeginWrite() 
		{
			// Takes the path's session before resetting the buffer. BeginWrite must run before
			// WriteQuery, which otherwise finds Buffer null.
			GetSession().L ();
			if (Buffer == null)
				Buffer = new TextBuilder ();
			else
				Buffer.n (0);
		}

		public void EndWrite()
		{
			// The closing brace and the save happen only when WriteQuery has written something; an
			// empty buffer saves nothing.
			if (Buffer != null && Buffer.P() > 0)
			{
				Buffer.oS (StringUtil2.deb).oS ("}");
				// Before saving, StringUtil2.gg runs on the path whenever StringUtil2.e holds for
				// it.
				if (StringUtil2.e(FilePath))
					StringUtil2.gg (FilePath);
				try 
				{
					SecureFile.SaveFileDefault(ProtectionContext.Disabled, Buffer.ToString (), FilePath, 2, false);
				} 
				catch (ProviderException e)
				{
					if (Logger != null)
					{
						Logger.Log (1, "UserDefinedViewWriter", "Closing the user defined view failed. Error: {0}", new string []{StringUtil2.QA(e)});
					}
					GetSession ().X();
					throw e;
				}
				Buffer.n (0);
			}
			else if (StringUtil2.e(FilePath))
			{
				StringUtil2.gg (FilePath);
			}
				
			// A failed save releases the session in its catch above and rethrows; here a release
			// failure is only logged, not rethrown.
			try 
			{
				GetSession ().X();
			}
			catch (ProviderException e)
			{
				if (Logger != null)
				{
					Logger.Log (3, "UserDefinedViewWriter", "Closing the user defined view failed. Error: {0}", new string []{StringUtil2.QA(e)});
				}
			}
		}

		/// <summary>
		/// Writes one entry: an opening brace before the first entry and a comma before each later
		/// one. Then comes the name encoded with StringUtil2.oJ, mapped to an object with a single
		/// query member. Two calls leave {name1:{"query":...},name2:{"query":...} waiting for the
		/// final brace from EndWrite.
		/// </summary>
		public void WriteQuery(string name, string query) 
		{
			if (Buffer.P() == 0)
				Buffer.oS ("{").oS (StringUtil2.deb);
			else
				Buffer.oS (",").oS (StringUtil2.deb);
			Buffer.oS ("\t").oS (StringUtil2.oJ(name)).oS (":{").oS (StringUtil2.deb);
			Buffer.oS ("\t\t\"query\":").oS (StringUtil2.oJ(query)).oS (StringUtil2.deb);
			Buffer.oS ("\t}");
		}
	}
}
