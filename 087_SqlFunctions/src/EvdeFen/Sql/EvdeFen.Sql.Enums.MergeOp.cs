/*
 * Names the three row actions a MERGE can take: update, insert or delete.
 */
using SqlFunctions;
namespace EvdeFen.Sql
{
	public enum SqlMergeOpType 
	{
		MERGE_UPDATE,  
		MERGE_INSERT, 
		MERGE_DELETE
	}

}
