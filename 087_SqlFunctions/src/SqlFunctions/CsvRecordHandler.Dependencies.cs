namespace SqlFunctions
{
	/// <summary>CsvRecordHandler's result-set calls, under the names 087's RowLoader uses for them (Bg, SetDirty, SetAttributes, SetValues, BW).</summary>
	internal partial interface ConnectionProperties
	{
		// 087's RowLoader session.Bg() (088's CacheContext.GetResultSink): the scratch item the rows go into
		DataRow2 GetResultSet() { return this.GetScratchItem(); }

		// 087's RowLoader session.BW() (088's CacheContext.FlushResults): pushes the item
		void Flush() { this.Publish(); }
	}

	internal partial interface DataRow2
	{
		// 087's RowLoader row.SetDirty(true) (088's CsvResultSink.SetHasHeader)
		void SetHasHeader(bool vectorBased) { this.SetDirty(vectorBased); }

		// 087's RowLoader row.SetAttributes(columnMap) (088's CsvResultSink.SetColumns)
		void SetColumnIndex(System.Collections.Hashtable indexes) { this.SetAttributes(indexes); }

		// 087's RowLoader row.SetValues(Values) (088's CsvResultSink.AddRow)
		void AddRow(System.Collections.ArrayList values) { this.SetValues(values); }
	}

	/// <summary>CsvRecordHandler's mode 1 (a value holding a list): split on the delimiter, then the parts as a list.</summary>
	internal static class StringUtil2CsvRecords
	{
		extension(StringUtil2)
		{
			// 088's StringUtil.Split(value, separator) (089's StringUtil.Split): the value's parts between delimiters
			public static string[] DecodeValue(string value, string delimiter) { return StringUtil2.Split(value, delimiter); }

			// 088's StringUtil.ToList (089's Join, a list there too; 087's StringUtil2.oz): the parts as a list
			public static ItemList<string> ToText(string[] parts) { return StringUtil2.oz(parts); }
		}
	}
}
