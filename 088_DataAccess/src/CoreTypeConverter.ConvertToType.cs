namespace DataAccess
{
	internal partial class CoreTypeConverter
	{
		// 087's ConnectionTypeConverter.v (ConvertByTypeCode), the only member of these parameters and result: ConvertToType.
		public object i(string data, int type, int scale, bool useUTC) { return ConvertToType(data, type, scale, useUTC); }
	}
}
