/*
 * Sybase provider with fixed provider and server names, a case-insensitive substring test that
 * recognizes Sybase connection strings, and a short list of column types treated as special.
 */
using EvdeFen.Sql;

#pragma warning disable 0168

namespace DataAccess
{
	internal class SybaseDataAccess : DriverDataAccess
	{
		public SybaseDataAccess(IDataConnection paramIDataConnection) : base(paramIDataConnection)
		{
		}

		public override string ProviderName()
		{
			return "Sybase";
		}

		public static bool IsSybaseConnection(string paramString)
		{
		  // Null or empty input returns false before any substring search is made.
		  return (!StringUtil.IsNullOrEmpty(paramString)) && ((StringUtil.ContainsIgnoreCase(paramString, "sybase")) || (StringUtil.ContainsIgnoreCase(paramString, "System.Data.CData.Sybase")));
		}

		public override string GetServerName()
		{
			return "CDATASyBaseDataAccess";
		}

		protected internal override bool IsSpecialColumn(string paramString)
		{
			// Each test is a whole-string case-insensitive match, so only UNSIGNED BIGINT,
			// UNSIGNED INT, UNSIGNED INTEGER and TINYINT return true.
			if (StringUtil.EqualsIgnoreCase(paramString, "UNSIGNED BIGINT"))
			{
				return true;
			}
			else if ((StringUtil.EqualsIgnoreCase(paramString, "UNSIGNED INT")) || (StringUtil.EqualsIgnoreCase(paramString, "UNSIGNED INTEGER")))
			{
				return true;
			}
			else if (StringUtil.EqualsIgnoreCase(paramString, "TINYINT"))
			{
				return true;
			}
			return false;
		}
	}
}
