namespace DataAccess
{
	internal partial interface ConnectionProperties2
	{
		// 087's DataRow2.BA (IsRecord, the vector-based row) at BulkRowsTable's place: IsCaseSensitive stands where IsRecord stands (MirorelItemView).
		bool Pj() { return IsCaseSensitive(); }
	}
}
