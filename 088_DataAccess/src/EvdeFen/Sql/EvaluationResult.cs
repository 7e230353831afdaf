namespace EvdeFen.Sql
{
	/// <summary>The evaluation outcome UpdateCommand2 tests a CUD statement's evaluation against before keying it.</summary>
	internal static class EvaluationResult
	{
		// 087's KeyedUpdateCommand tests ResultInfo.Complete at the same place: the evaluator runs the statement whole, so it is left as parsed
		public const ResultInfo CANNOTEXECUTE = ResultInfo.Complete;
	}
}
