/*
 * Pairs a DbConnection with an ownership flag, which the one-argument constructor sets to true,
 * and an IsCached flag that starts true.
 */
using System.Data.Common;

namespace SqlFunctions
{
internal class ConnectionWrapper
{
	public DbConnection Connection;

	public bool OwnsConnection = true;

	public bool IsCached = true;

	public ConnectionWrapper(DbConnection connection)
		: this(connection, true)
	{
	}

	public ConnectionWrapper(DbConnection connection, bool ownsConnection)
	{
		Connection = connection;
		OwnsConnection = ownsConnection;
	}
}
}
