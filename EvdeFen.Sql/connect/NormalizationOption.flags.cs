using System;

namespace EvdeFen.Sql
{
	/// <summary>Whether the option set asks for each normalization (NormalizationPipeline registers a step for each one
	/// asked): the option's name is the name of its NormalizationOptions member.</summary>
	public partial class NormalizationOption
	{
		public bool Has(NormalizationOptions option)
		{
			return this.Has(option.ToString());
		}

		public bool NormalizeImplicitCommaJoin() { return this.Has(NormalizationOptions.ImplicitCommaJoin); }

		public bool NormalizeImplicitNaturalJoin() { return this.Has(NormalizationOptions.ImplicitNaturalJoin); }

		public bool NormalizeImplicitCrossJoin() { return this.Has(NormalizationOptions.ImplicitCrossJoin); }

		public bool NormalizeImplicitInnerJoin() { return this.Has(NormalizationOptions.ImplicitInnerJoin); }

		public bool NormalizeTableExprWithQuery() { return this.Has(NormalizationOptions.TableExprWithQuery); }

		public bool NormalizeCriteriaWithSubQuery() { return this.Has(NormalizationOptions.CriteriaWithSubQuery); }

		public bool NormalizeCriteriaWithNot() { return this.Has(NormalizationOptions.CriteriaWithNot); }

		public bool NormalizeCriteria() { return this.Has(NormalizationOptions.Criteria); }

		public bool NormalizeResolveTableAlias() { return this.Has(NormalizationOptions.ResolveTableAlias); }

		public bool NormalizeFixUniqueAlias() { return this.Has(NormalizationOptions.FixUniqueAlias); }

		public bool NormalizeUniqueAlias() { return this.Has(NormalizationOptions.UniqueAlias); }

		public bool NormalizeCriteriaInJoin() { return this.Has(NormalizationOptions.CriteriaInJoin); }

		public bool NormalizeOperationExpression() { return this.Has(NormalizationOptions.OperationExpression); }

		public bool NormalizeRightJoin() { return this.Has(NormalizationOptions.RightJoin); }

		public bool NormalizeMinimizeCriteria() { return this.Has(NormalizationOptions.MinimizeCriteria); }

		public bool NormalizeConstantColumn() { return this.Has(NormalizationOptions.ConstantColumn); }

		public bool NormalizeFormulaAlias() { return this.Has(NormalizationOptions.FormulaAlias); }

		public bool NormalizeNestedJoin() { return this.Has(NormalizationOptions.NestedJoin); }

		public bool NormalizeDistinct() { return this.Has(NormalizationOptions.Distinct); }

		public bool NormalizePredictTrue() { return this.Has(NormalizationOptions.PredictTrue); }

		public bool NormalizeEquiInnerJoin() { return this.Has(NormalizationOptions.EquiInnerJoin); }

		public bool NormalizeRemoveDistinctIfColumnUnique() { return this.Has(NormalizationOptions.RemoveDistinctIfColumnUnique); }

		public bool NormalizeStrExprOrderBy() { return this.Has(NormalizationOptions.StrExprOrderBy); }

		public bool NormalizeWrapSubExpr() { return this.Has(NormalizationOptions.WrapSubExpr); }

		public bool NormalizeConcatFlatten() { return this.Has(NormalizationOptions.ConcatFlatten); }

		public bool NormalizeExpandAsterisk() { return this.Has(NormalizationOptions.ExpandAsterisk); }

		public bool NormalizeAnonymousAlias() { return this.Has(NormalizationOptions.AnonymousAlias); }

		public bool NormalizeReplaceAliasInGroupBy() { return this.Has(NormalizationOptions.ReplaceAliasInGroupBy); }

		public bool NormalizeReplaceAliasInOrderBy() { return this.Has(NormalizationOptions.ReplaceAliasInOrderBy); }

		public bool NormalizeReplaceByAliasInGroupBy() { return this.Has(NormalizationOptions.ReplaceByAliasInGroupBy); }

		public bool NormalizeReplaceByAliasInOrderBy() { return this.Has(NormalizationOptions.ReplaceByAliasInOrderBy); }

		public bool NormalizeDummyTable() { return this.Has(NormalizationOptions.DummyTable); }

		public bool NormalizeResolveObjectNames() { return this.Has(NormalizationOptions.ResolveObjectNames); }

		public bool NormalizeEmptyGroupBy() { return this.Has(NormalizationOptions.EmptyGroupBy); }

		public bool NormalizeFullOuterJoin() { return this.Has(NormalizationOptions.FullOuterJoin); }

		public bool NormalizeReplaceAliasInProjection() { return this.Has(NormalizationOptions.ReplaceAliasInProjection); }

		public bool NormalizeNestedQueryTableName() { return this.Has(NormalizationOptions.AppendNestedQueryTableName); }

		public bool NormalizeCountDistinct() { return this.Has(NormalizationOptions.Count_Distinct); }

		public bool NormalizedSemiAntiJoinIN() { return this.Has(NormalizationOptions.SemiAntiJoinIN); }

		public bool NormalizedSemiAntiJoinEXISTS() { return this.Has(NormalizationOptions.SemiAntiJoinEXISTS); }

		public bool NormalizedFunctionSubstitute() { return this.Has(NormalizationOptions.FunctionSubstitute); }

		public bool NormalizedCoreFunctionSubstitute() { return this.Has(NormalizationOptions.CoreFunctionSubstitute); }
	}

	/// <summary>Builds an option set one normalization at a time (Config(option, true) asks for it, false drops it).</summary>
	public class NormalizationOptionBuilder
	{
		private readonly System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();

		public NormalizationOptionBuilder Config(NormalizationOptions option, bool enabled)
		{
			this.names.Remove(option.ToString());
			if (enabled)
			{
				this.names.Add(option.ToString());
			}
			return this;
		}

		public NormalizationOption Build()
		{
			return NormalizationOption.BuildNormalizationOption(this.names.ToArray());
		}
	}
}
