using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class UniqueIdGenerator
	{
        /// <summary>
        /// Gives a 32-bit hash of a new GUID in hex, so distinct calls can produce the same value.
        /// </summary>
        public static string NewUniqueId()
        {
            return Guid.NewGuid().GetHashCode().ToString("x");
        }
	}
}
