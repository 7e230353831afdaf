namespace DataAccess
{
	internal partial class ExecutionContext
	{
		// xF (090's EG, PushOutput) under the name ExtraInfoFormatter gives each row item out by, as MirorelIterator does with xF
		public void xp(DataItem item) { xF(item); }
	}
}
