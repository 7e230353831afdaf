/*
 * Extends BinlogCdcSource so that each reader it opens is the base CdcNameParser wrapped in
 * CdcResultSet2, with the tracking and simple-mode flags passed through.
 */
using DataAccess;
using EvdeFen.Sql;

namespace DataAccess
{
	internal sealed class ExtendedCdcSource : BinlogCdcSource
	{
		private bool trackOperations;
		private bool simpleMode;

		public ExtendedCdcSource(MySqlDataAccess a, IDataConnection b, bool d, bool e) : base(a, b)
		{
			trackOperations = d;
			simpleMode = e;
		}

		public override IResultSet ExecuteReader(IDataStatement a, QueryParameterCollection b)
		{
			IResultSet c = base.ExecuteReader(a, b);
			return new CdcResultSet2((CdcNameParser) c, trackOperations, simpleMode);
		}
	}
}
