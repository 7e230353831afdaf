/*
 * Declares no state or behavior, only a public parameterless constructor.
 */
using System.Collections.Concurrent;
using System.Data.Common;
using System.Security.Cryptography;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	internal class ConnectionStringDefaults
	{
		public ConnectionStringDefaults()
		{
		}
	}
}
