/*
 * Keeps one process-wide table of open XML readers and writers, keyed by numeric string handles
 * and guarded by a single lock. This lets separate operations open a source once, use it through
 * its handle and close it later. Open builds the object for a mode: modes 1 and 3 build an
 * XPathReader loaded through Remove and Append respectively, and mode 2 builds an
 * XmlWriterHandler. The Get methods either look up a handle and check the stored type, or, with no
 * handle, open a new object from the uri input without registering it. SelectXPath and WriteValues
 * check their arguments and then pass the work to the reader or writer.
 */
using System;

using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	class HandleRegistry
	{
		private static int handleCounter = 0;

		private static HeaderCollection handles = new HeaderCollection();

		private static readonly object handleLock = new object();

		/// <summary>
		/// The handler is opened before the lock is taken, so only allocating the handle and
		/// inserting it are serialized.
		/// </summary>
		public static string RegisterHandle(int p_mode, string p_uri, string p_schemafile, MIRORELContext p_context)
		{
			object handler = Open(p_context, p_mode, p_uri);
			lock (handleLock)
			{
				string handle = NextHandle();
				handles.t(handle, handler);
				return handle;
			}
		}

		/// <summary>
		/// Only writers are flushed on close. A null or unknown handle falls out of the lock and
		/// throws.
		/// </summary>
		public static void CloseHandle(string p_handle)
		{
			// The lookup, flush and removal all run inside the lock, so a concurrent close of the
			// same handle cannot race with it.
			lock (handleLock)
			{
				if (p_handle != null && handles.ContainsKey(p_handle))
				{
					object handler = handles.k(p_handle);
					if (handler is XmlWriterHandler)
					{
						((XmlWriterHandler)handler).Flush();
					}

					handles.Remove(p_handle);
					return;
				}
			}

			throw new TimeParseException("The handle '" + p_handle + "' is invalid.");
		}

		/// <summary>
		/// When Tk holds for p_handle, a fresh reader is opened from the uri input and is not
		/// registered. Otherwise the registered object must be an IXPathSource, or a mode mismatch
		/// is thrown.
		/// </summary>
		public static IXPathSource GetXPathHandler(MIRORELContext p_context, string p_handle)
		{
			if (!StringUtil2.Tk(p_handle))
			{
				object handler = Lookup(p_handle);
				if (handler is IXPathSource)
				{
					return (IXPathSource)handler;
				}

				throw new TimeParseException("The mode is not matched. The handle is not a valid IXPathHandler handle.");
			}

			return (IXPathSource)OpenFromUri(p_context, 1);
		}

		public static XmlWriterHandler GetXmlWriter(MIRORELContext p_context, string p_handle)
		{
			if (!StringUtil2.Tk(p_handle))
			{
				object handler = Lookup(p_handle);
				if (handler is XmlWriterHandler)
				{
					return (XmlWriterHandler)handler;
				}

				throw new TimeParseException("The mode is not matched. The handle is not a valid MyXMLWriter handle.");
			}

			return (XmlWriterHandler)OpenFromUri(p_context, 2);
		}

		private static object OpenFromUri(MIRORELContext p_context, int p_mode)
		{
			string uri = p_context.GetInput("uri");
			object result;
			if (!StringUtil2.Tk(uri))
			{
				try
				{
					result = Open(p_context, p_mode, uri);
				}
				catch (MIRORELException)
				{
					throw;
				}
				catch (Exception ex)
				{
					throw new TimeParseException("Opening the XML file failed. " + StringUtil2.wZ(ex));
				}
			}
			else
			{
				throw new TimeParseException("The attribute handle or uri is required by the current operation.");
			}

			return result;
		}

		private static object Open(MIRORELContext p_context, int p_mode, string p_uri)
		{
			bool preserveWhitespace = StringUtil2.kB(p_context.GetInput("preservewhitespace"), false);
			if (p_mode == 1)
			{
				((IConnection)p_context.GetObject("connection")).D(OperationKinds.DiskIoKeyword, "XmlRead");
				XPathReader reader = new XPathReader(p_uri, preserveWhitespace);
				reader.Remove(p_uri);
				reader.Reset();
				return reader;
			}

			if (p_mode == 2)
			{
				((IConnection)p_context.GetObject("connection")).D(OperationKinds.DiskIoKeyword, "XmlWrite");
				XmlWriterHandler writer = new XmlWriterHandler();
				writer.SetInput(StringUtil2.E(p_context, p_uri, true));
				return writer;
			}

			if (p_mode == 3)
			{
				XPathReader textReader = new XPathReader(p_uri, preserveWhitespace);
				textReader.Append(p_uri);
				textReader.Reset();
				return textReader;
			}

			throw new TimeParseException("Unknown open mode");
		}

		/// <summary>
		/// The counter advances until it finds a key not in use, so a number already held is never
		/// handed out twice. Monitor locks are re-entrant, so the nested lock taken from
		/// RegisterHandle does not deadlock.
		/// </summary>
		private static string NextHandle()
		{
			lock (handleLock)
			{
				string handle = null;
				while (handle == null || handles.ContainsKey(handle))
				{
					handle = (++handleCounter) + "";
				}

				return handle;
			}
		}

		private static object Lookup(string p_handle)
		{
			lock (handleLock)
			{
				if (p_handle != null && handles.ContainsKey(p_handle))
				{
					return handles.k(p_handle);
				}

				throw new TimeParseException("The handle '" + p_handle + "' is invalid.");
			}
		}

		public static string SelectXPath(IXPathSource reader, string input)
		{
			if (reader == null)
			{
				throw new TimeParseException("Reader must be set");
			}

			if (StringUtil2.Tk(input))
			{
				throw new TimeParseException("Invalid XPath.");
			}

			return XPathHelper.SelectValue(reader, input);
		}

		/// <summary>
		/// Types 1 to 3 walk names and match values and namespaces by index, reading missing
		/// entries as null. For type 1, names a and b with a single value x give Insert(a, ns, x)
		/// then SetPair(b, ns). Type 3 writes only entries that have a value. Type 2 calls Close
		/// once per name, or once when names is empty.
		/// </summary>
		public static void WriteValues(XmlWriterHandler writer, int type, ItemQueue<string> names, ItemQueue<string> values, ItemQueue<string> namespaces)
		{
			if (writer == null)
			{
				throw new TimeParseException("Writer must be set");
			}

			if (names == null || values == null || namespaces == null)
			{
				throw new TimeParseException("names, values and namespaces should not be null");
			}

			switch (type)
			{
				case 1:
				case 3:
				case 2:
					{
						for (int i = 0; i < names.H(); i++)
						{
							string name = names.P(i);
							string value = ((i < values.H()) ? values.P(i) : null);
							string ns = ((i < namespaces.H()) ? namespaces.P(i) : null);
							if (type == 1)
							{
								if (value == null)
								{
									writer.SetPair(name, ns);
								}
								else
								{
									writer.Insert(name, ns, value);
								}
							}
							else if (type == 3 && value != null)
							{
								writer.AppendTriple(name, ns, value);
							}
							else if (type == 2)
							{
								writer.Close();
							}
						}

						if (type == 2 && names.H() <= 0)
						{
							writer.Close();
						}

						break;
					}
				default:
					{
						// The loop count comes from names while the text is read from values at
						// the same index, so values must have at least as many entries as names.
						for (int j = 0; j < names.H(); j++)
						{
							string text = values.P(j);
							if (type == 4)
							{
								writer.WriteText(text);
							}
							else if (type == 5)
							{
								writer.Set(text);
							}
							else if (type == 6)
							{
								writer.AppendText(text);
							}
							else if (type == 7)
							{
								writer.Discard(text);
							}
						}

						break;
					}
			}
		}
	}

    partial class XPathReader : StreamClient, IXPathSource
	{
		/// <summary>
		/// Holds the uri or text the reader was built from. MatchesFile compares against it and
		/// XPathStreamHandler loads from it.
		/// </summary>
		protected internal string filePath;

		public XPathReader(string p_uri, bool p_preservewhite)
		{
			filePath = p_uri;
			SetBlocking(true);
			Resolve("ResolveXPathOnSet=False");
			Resolve("PreserveWhitespace=" + StringUtil2.Tc(p_preservewhite));
		}

		/// <summary>
		/// Returns the data of the first header whose name passes StringHelper.i against p_ns, or
		/// null when p_ns is Tk or nothing matches.
		/// </summary>
		public string ResolveNamespace(string p_ns)
		{
			if (StringUtil2.Tk(p_ns))
			{
				return null;
			}

			for (int count = GetHeaderCount(), i = 0; i < count; i++)
			{
				if (StringHelper.i(p_ns, GetHeaderName(i)))
				{
					return GetHeaderData(i);
				}
			}

			return null;
		}

		/// <summary>
		/// Uses an exact, case-sensitive string comparison, so a reader built from text matches
		/// only identical text.
		/// </summary>
		public bool MatchesFile(string p_uri)
		{
			return filePath != null && filePath.Equals(p_uri);
		}
	}

	internal class XmlWriterHandler : TextSession
	{
		public XmlWriterHandler()
		{
		}
	}
}
