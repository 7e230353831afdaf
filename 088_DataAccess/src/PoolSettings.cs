/*
 * Plain holder of ConnectionPool limits and switches, set once through the constructor.
 */
namespace DataAccess
{
	internal class PoolSettings
	{
		public int MinSize;

		public int MaxSize;

		public int ConnectionLifetime;

		/// <summary>
		/// Only positive values let ReturnConnection drop connections that have been idle too long.
		/// </summary>
		public int IdleTimeout;

		/// <summary>
		/// Zero or less makes GetConnection wait without a deadline.
		/// </summary>
		public int ConnectionTimeout;

		/// <summary>
		/// Without this, ReturnConnection closes every returned connection.
		/// </summary>
		public bool ValidateOnReturn;

		public bool ResetOnGet;

		public PoolSettings(int minSize, int maxSize, int connectionLifetime, int idleTimeout, int connectionTimeout, bool validateOnReturn, bool resetOnGet)
		{
			MinSize = minSize;
			MaxSize = maxSize;
			ConnectionLifetime = connectionLifetime;
			IdleTimeout = idleTimeout;
			ConnectionTimeout = connectionTimeout;
			ValidateOnReturn = validateOnReturn;
			ResetOnGet = resetOnGet;
		}
	}
}
