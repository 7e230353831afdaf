/*
 * Per-table binlog snapshot filled by GetBinlogState: log files with their sizes, plus the master
 * file and position.
 */
using EvdeFen.Sql;

namespace DataAccess
{
	internal class BinlogState
	{
		public string Schema;
		public string Table;
		public string File;
		public string Position;
		public ItemList2<string> BinlogFiles = new ItemList2<string>();
		public ItemList2<string> FileSizes = new ItemList2<string>();
	}
}
