using System;
using MelmeTro;
using dt = System.Data;
using EvdeFen.Sql;

namespace OAuthClient
{
	/// <summary>
	/// Source connection for Sybase.
	/// </summary>
	internal class SybaseProvider : DataAccessBase4
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="src">Connection</param>
		public SybaseProvider(EvdeFen.Sql.IDataConnection src) : base(src) 
		{
			// no-op
		}

		/// <summary>
		/// Return the data provider name.
		/// </summary>
		/// <returns>Data provider name</returns>
		public override string GetProviderName() 
		{
			return "Sybase";
		}

		/// <summary>
		/// Return whether the connection is for Sybase.
		/// </summary>
		/// <param name="prov">Data provider</param>
		/// <returns>Whether Sybase</returns>
		public static bool IsSybaseConnectionString(string prov)
		{
			// Matches either the short name or the full provider name. Tk is checked first, so ky
			// never runs on a value Tk rejects.
			return !StringUtil2.Tk(prov) && (StringUtil2.ky(prov, "sybase") || StringUtil2.ky(prov, "System.Data.CData.Sybase"));
		}

		/// <summary>
		/// Return the data adapter QualifiedName.
		/// </summary>
		/// <returns>Data adapter QualifiedName</returns>
		public override string GetDataAccessName()
		{
			return "CDATASyBaseDataAccess";
		}

		/// <summary>
		/// Return whether the column should be read as String.
		/// </summary>
		/// <param name="colType">Column type</param>
		/// <returns>Whether the column should be read as String</returns>
		protected internal override bool IsUnsignedIntegerType(string colType)
		{
			// Unsigned BIGINT, INT and INTEGER match, as does plain TINYINT. Every other type name
			// falls through to false.
			if (StringUtil2.kC(colType, NUInt64))
			{
				return true;
			}
			if (StringUtil2.kC(colType, NUInt32) || StringUtil2.kC(colType, NUInt32_2))
			{
				return true;
			}
			if (StringUtil2.kC(colType, NByte))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Type names are compared through kC, so their spelling here must match what kC expects.
		/// </summary>
		private const string NUInt64 = "UNSIGNED BIGINT";
		private const string NUInt32 = "UNSIGNED INT";
		private const string NUInt32_2 = "UNSIGNED INTEGER";
		private const string NByte = "TINYINT";
	}
}
