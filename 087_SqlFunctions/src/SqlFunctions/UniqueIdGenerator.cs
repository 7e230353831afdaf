using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class UniqueIdGenerator
	{
        /// <summary>
        /// Gives a new GUID in hex without separators, 32 characters and unique in practice.
        /// </summary>
        public static string NewUniqueId()
        {
            return Guid.NewGuid().ToString("N");
        }
	}
}
