namespace SqlFunctions
{
	// One-line maps of the names that the knot's callers use for members that these classes hold under other names.
	internal partial class ColumnTypeInfo
	{
		/// <summary>The text after a literal of the type (the cache dialects set it beside Prefix).</summary>
		public string all { get { return this.Suffix; } set { this.Suffix = value; } }
	}

	internal abstract partial class RealDbDataAccessBase
	{
		/// <summary>The connection id that the cache's log lines start with.</summary>
		public string Mt() { return this.GetUserConnectionId(); }
	}
}

namespace SqlFunctions
{
	internal abstract partial class MetaCache
	{
		/// <summary>The logger and the connection under the names that the metadata storages use.</summary>
		protected internal EvdeFen.Sql.ILogger log { get { return this.m_logger; } }

		protected internal IDataContext conn { get { return this.m_context; } }
	}

	internal sealed partial class ExceptionFormatter
	{
		public static string H(System.Exception ex) { return GetMessage(ex); }

		public static string Format(System.Exception ex) { return GetMessage(ex); }
	}

	partial class StringUtil
	{
		public static string QA(System.Exception ex) { return StringUtil2.QA(ex); }

		public static bool ge(string s) { return StringUtil2.ge(s); }

		public static bool ch(string a, string b) { return StringUtil2.ch(a, b); }
	}
}
