namespace DataAccess
{
	internal static partial class StringUtil
	{
		// 087's StringUtil2.QP at FileWriter's place (OpenFileForWrite): the context's file service, read as StringUtil.p reads it.
		public static IServiceLocator sJ(CacheContext context) { return (IServiceLocator)context.dQ("file.service"); }

		// ReportSchemaBuilder walks its column map by name and reads each entry with T(key): the map's keys.
		public static System.Collections.ICollection Hx(System.Collections.Hashtable map) { return map.Keys; }
	}
}
