namespace DataAccess
{
	// JsonToXmlHandler's name of RemoveRow, which its base JsonStream calls at the same place (a row handed to the item handler).
	internal partial interface IRowRemover
	{
		void Ze(CacheContext context) { RemoveRow(context); }
	}
}
