namespace DataAccess
{
	internal partial class RowValue
	{
		// 087's MaskedRowValue.Reserve (RowSet.ReadRow): room for the row's columns before they are added
		public void V(int count) { SetCapacity(count); }
	}
}
