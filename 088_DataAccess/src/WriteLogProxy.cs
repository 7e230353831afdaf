/*
 * Binds slot WriteLogIndex, which stays 0 because nothing assigns it, to the target's writeLog
 * method taking int and string; WriteLog calls that method through Invoke2 with the level and
 * message.
 */
namespace DataAccess
{
	internal class WriteLogProxy : MethodInvoker
	{
		static WriteLogProxy()
		{
		}

		public WriteLogProxy(object target) : base(target, 1)
		{
			this.Bind(WriteLogProxy.WriteLogIndex, "writeLog", new System.Type[]
			{
				MethodInvoker.IntType,
				MethodInvoker.StringType
			});
		}

		public void WriteLog(int level, string message)
		{
			this.Invoke2(WriteLogProxy.WriteLogIndex, new object[]
			{
				level,
				message
			});
		}

		private static readonly int WriteLogIndex;
	}
}
