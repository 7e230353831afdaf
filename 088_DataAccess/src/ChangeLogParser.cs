/*
 * Base for parsers that turn one change-log text into queued change records; callers must set
 * columns first, since subclasses size and match values by it.
 */
using System.Collections.Generic;
using System.Collections;
using EvdeFen.Sql;

namespace DataAccess {
  internal abstract class ChangeLogParser {
		public ColumnInfo[] columns;

		public ValueConverterAdapter valueConverter = new ValueConverterAdapter();

		internal static byte[] scratchBytes;

    protected ChangeLogParser() {
    }

		public abstract Queue<ChangeRecord> ParseLog(string data);

		public abstract object ConvertValue(string text, string typeName);
  }
}
