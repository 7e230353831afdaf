using System;
using System.Collections;
using EvdeFen.Sql;

namespace OAuthClient
{
	// For the data operations of DataAccessFactory's closure (src/OAuthClient.ListViewsAndXPath.cs and the files it reaches):
	// their names for what the classes hold, one line each; the names that the XML operations and the CSV
	// writers call are in src/DataOps.Xml.cs.

	/// <summary>The response headers and cookies a request captured (XmlGetOperation3: S the headers, l the cookies).</summary>
	internal static class HeaderCapturingHandlerNames
	{
		public static VariableDictionary<string, string> S(this HeaderCapturingHandler handler) { return handler.GetHeaders2(); }

		public static VariableDictionary<string, string> l(this HeaderCapturingHandler handler) { return handler.GetCookieValues(); }
	}

	/// <summary>A storage's read of an item into its handler (nwO: Read, as HttpAdoOperation calls it in the same place).</summary>
	internal static class StorageReadNames
	{
		public static void nwO(this StorageBase storage, StorageItem item) { storage.Read(item); }
	}

	/// <summary>An item's key index (XmlStreamTablesParser: c the number of keys, k the index of a key).</summary>
	internal static class KeyIndexNames
	{
		public static int c(this Hashtable index) { return index.Count; }

		public static object k(this Hashtable index, object key) { return index[key]; }
	}

	internal abstract partial class IConnection
	{
		/// <summary>The tables of a catalog, schema and name pattern (HttpAdoOperation's name of S).</summary>
		public InternalTableResolver GetTableResolver(string catalog, string schema, string table) { return this.S(catalog, schema, table); }
	}

	internal sealed partial class InternalTableResolver
	{
		/// <summary>True when a table of the name is in the list (x).</summary>
		public bool TableExists(string name) { return this.x(name); }
	}

	/// <summary>HttpAdoOperation's name of a stream source's close (CloseSource).</summary>
	internal static class DataStreamCloseNames
	{
		public static void Close(this IDataStream stream) { stream.CloseSource(); }
	}
}
