using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>A stage of a statement rewrite chain (NormalizationStage in src/NormalizationPipeline.cs), like 087's IStatementRewriter.</summary>
	internal interface INormalizationStage
	{
		void Run(SqlStatement sqlStatement, IDataMetadata metadata);
	}
}
