/*
 * Declares an empty internal class that has no members or behavior.
 */
using System.Resources;
using EvdeFen.Sql;
using System.Data.Common;

namespace DataAccess
{
	class NullResult
	{

	}
}
