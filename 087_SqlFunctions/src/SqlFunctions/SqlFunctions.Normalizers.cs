/*
 * Runs a configurable series of in-place rewrites on a parsed SQL statement. NormalizationPipeline
 * reads the flags of a NormalizationOption, turns each set flag into a NormalizerBase step in a
 * fixed order, and then runs every step on the same statement, so each step sees the rewrites made
 * by the earlier ones. Most steps are thin wrappers of one of two kinds. Some build a chain of
 * ChainedNormalizer links, where each link runs its own Apply and then passes the statement to the
 * next link. Others run a modifier over a SqlParser built on the statement. Every step receives
 * the pipeline's metadata and its one shared error list, and exceptions caught during a rewrite
 * are appended to that list.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;
using SqlSortSpecification = EvdeFen.Sql.SqlOrderSpec;
using SqlGeneralExpression = EvdeFen.Sql.SqlExpression;
using SqlParameter = EvdeFen.Sql.SqlValueExpression;

namespace SqlFunctions
{
	internal abstract class ChainedNormalizer : IStatementRewriter
	{
		/// <summary>
		/// The link that runs after this one on the same statement and metadata. When it is null,
		/// the chain ends at this link.
		/// </summary>
		protected internal readonly ChainedNormalizer Next;

		/// <summary>
		/// Receives each exception that Apply throws. It may be null, and Run then drops the
		/// exception.
		/// </summary>
		protected internal readonly IList<Exception> Errors;

		/// <summary>
		/// Performs this link's rewrite on the statement. Run calls it and catches anything it
		/// throws, so an implementation can let errors escape.
		/// </summary>
		public abstract void Apply(SqlStatement statement, IDataMetadata metadata);

		protected internal ChainedNormalizer(ChainedNormalizer next, IList<Exception> errors)
		{
			this.Next = next;
			this.Errors = errors;
		}

		/// <summary>
		/// Runs this link and then, recursively, every later link, so the recursion is as deep as
		/// the chain is long. An exception from Apply is recorded and never rethrown, which means a
		/// failing link does not abort the caller.
		/// </summary>
		public void Run(SqlStatement statement, IDataMetadata metadata)
		{
			// Stays null when Apply completes normally, so in that case null is what gets passed
			// to IsAmbiguityError.
			Exception ex = null;
			try
			{
				this.Apply(statement, metadata);
			}
			catch (Exception ex2)
			{
				ex = ex2;
				if (this.Errors != null)
				{
					this.Errors.Add(ex2);
				}
			}
			finally
			{
				// The next link runs from the finally block, so it still runs after this link
				// failed. The one exception is when Normalizer.IsAmbiguityError classifies the
				// caught exception as an ambiguity error; then every remaining link is skipped.
				if (this.Next != null && !Normalizer.IsAmbiguityError(ex))
				{
					this.Next.Run(statement, metadata);
				}
			}
		}
	}

	internal sealed class NormalizationPipeline
	{
		/// <summary>
		/// Decides which steps RegisterOptions adds and in what order.
		/// </summary>
		private readonly NormalizationOption option;

		/// <summary>
		/// The error list handed to every step the pipeline creates. Rewrites and wrappers append
		/// to it, and it is never cleared here.
		/// </summary>
		private readonly IList<Exception> errors;

		private readonly IDataMetadata metadata;

		/// <summary>
		/// The steps in the order they run. RegisterOptions fills it when Normalize is called.
		/// </summary>
		private ItemList<NormalizerBase> normalizers = new ItemList<NormalizerBase>();

		public NormalizationPipeline(NormalizationOption option, IDataMetadata metadata, IList<Exception> errors)
		{
			this.option = option;
			this.errors = errors;
			this.metadata = metadata;
		}

		/// <summary>
		/// Registers the steps for the stored option, then runs each one on the statement in list
		/// order. Each step mutates the statement in place. The list is not cleared, so calling
		/// Normalize again on the same pipeline appends a second set of steps and runs the earlier
		/// ones again.
		/// </summary>
		public void Normalize(SqlStatement statement)
		{
			this.RegisterOptions(this.option);
			// When the static ReportErrors flag is set, the statement is written to standard
			// output before the first step and again after every step, labelled with that step's
			// GetOptions text.
			if (Normalizer.ReportErrors)
			{
				Console.Out.WriteLine("***** Entering normalization *****");
				Console.Out.WriteLine(statement.ToString());
			}
			using (ItemEnumerator2<NormalizerBase> enumerator = this.normalizers.i())
			{
				while (enumerator.MoveNext())
				{
					NormalizerBase normalizer = enumerator.Current;
					normalizer.Run(statement);
					if (Normalizer.ReportErrors)
					{
						Console.Out.WriteLine("*****After <" + normalizer.GetOptions() + "> *****");
						Console.Out.WriteLine(statement.ToString());
					}
				}
			}
		}

		/// <summary>
		/// The order of these checks is the order in which the steps run. Only one implicit-join
		/// step can be added: the first set flag wins, in the order comma, natural, cross, inner.
		/// For example, with both comma and cross set, only the comma step is registered.
		/// </summary>
		private void RegisterOptions(NormalizationOption option)
		{
			if (option.NormalizeImplicitCommaJoin())
			{
				this.AddNormalizer(NormalizationOptions.ImplicitCommaJoin);
			}
			else if (option.NormalizeImplicitNaturalJoin())
			{
				this.AddNormalizer(NormalizationOptions.ImplicitNaturalJoin);
			}
			else if (option.NormalizeImplicitCrossJoin())
			{
				this.AddNormalizer(NormalizationOptions.ImplicitCrossJoin);
			}
			else if (option.NormalizeImplicitInnerJoin())
			{
				this.AddNormalizer(NormalizationOptions.ImplicitInnerJoin);
			}
			// From here on, each flag is tested on its own, so any combination of the remaining
			// steps can be registered.
			if (option.NormalizeExpandAsterisk())
			{
				this.AddNormalizer(NormalizationOptions.ExpandAsterisk);
			}
			if (option.NormalizeConcatFlatten())
			{
				this.AddNormalizer(NormalizationOptions.ConcatFlatten);
			}
			if (option.NormalizeOperationExpression())
			{
				this.AddNormalizer(NormalizationOptions.OperationExpression);
			}
			if (option.NormalizeAnonymousAlias())
			{
				this.AddNormalizer(NormalizationOptions.AnonymousAlias);
			}
			if (option.NormalizeNestedQueryTableName())
			{
				this.AddNormalizer(NormalizationOptions.AppendNestedQueryTableName);
			}
			if (option.NormalizeRightJoin())
			{
				this.AddNormalizer(NormalizationOptions.RightJoin);
			}
			if (option.NormalizeNestedJoin())
			{
				this.AddNormalizer(NormalizationOptions.NestedJoin);
			}
			if (option.NormalizeEquiInnerJoin())
			{
				this.AddNormalizer(NormalizationOptions.EquiInnerJoin);
			}
			if (option.NormalizeRemoveDistinctIfColumnUnique())
			{
				this.AddNormalizer(NormalizationOptions.RemoveDistinctIfColumnUnique);
			}
			if (option.NormalizeStrExprOrderBy())
			{
				this.AddNormalizer(NormalizationOptions.StrExprOrderBy);
			}
			if (option.NormalizeCriteriaWithSubQuery())
			{
				this.AddNormalizer(NormalizationOptions.CriteriaWithSubQuery);
			}
			// The EXISTS form is registered ahead of the IN form, so when both are set it runs
			// first.
			if (option.NormalizedSemiAntiJoinEXISTS())
			{
				this.AddNormalizer(NormalizationOptions.SemiAntiJoinEXISTS);
			}
			if (option.NormalizedSemiAntiJoinIN())
			{
				this.AddNormalizer(NormalizationOptions.SemiAntiJoinIN);
			}
			if (option.NormalizeFormulaAlias())
			{
				this.AddNormalizer(NormalizationOptions.FormulaAlias);
			}
			if (option.NormalizeTableExprWithQuery())
			{
				this.AddNormalizer(NormalizationOptions.TableExprWithQuery);
			}
			if (option.NormalizeRemoveDistinctIfColumnUnique())
			{
				this.AddNormalizer(NormalizationOptions.RemoveDistinctIfColumnUnique);
			}
			if (option.NormalizeConstantColumn())
			{
				this.AddNormalizer(NormalizationOptions.ConstantColumn);
			}
			if (option.NormalizeDistinct())
			{
				this.AddNormalizer(NormalizationOptions.Distinct);
			}
			if (option.NormalizeReplaceAliasInGroupBy())
			{
				this.AddNormalizer(NormalizationOptions.ReplaceAliasInGroupBy);
			}
			if (option.NormalizeReplaceAliasInOrderBy())
			{
				this.AddNormalizer(NormalizationOptions.ReplaceAliasInOrderBy);
			}
			if (option.NormalizeReplaceByAliasInGroupBy())
			{
				this.AddNormalizer(NormalizationOptions.ReplaceByAliasInGroupBy);
			}
			if (option.NormalizeReplaceByAliasInOrderBy())
			{
				this.AddNormalizer(NormalizationOptions.ReplaceByAliasInOrderBy);
			}
			if (option.NormalizeCountDistinct())
			{
				this.AddNormalizer(NormalizationOptions.Count_Distinct);
			}
			if (option.NormalizeCriteriaInJoin())
			{
				this.AddNormalizer(NormalizationOptions.CriteriaInJoin);
			}
			if (option.NormalizePredictTrue())
			{
				this.AddNormalizer(NormalizationOptions.PredictTrue);
			}
			if (option.NormalizeCriteriaWithNot())
			{
				this.AddNormalizer(NormalizationOptions.CriteriaWithNot);
			}
			if (option.NormalizeCriteria())
			{
				this.AddNormalizer(NormalizationOptions.Criteria);
			}
			if (option.NormalizeMinimizeCriteria())
			{
				this.AddNormalizer(NormalizationOptions.MinimizeCriteria);
			}
			if (option.NormalizeWrapSubExpr())
			{
				this.AddNormalizer(NormalizationOptions.WrapSubExpr);
			}
			if (option.NormalizeFixUniqueAlias())
			{
				this.AddNormalizer(NormalizationOptions.FixUniqueAlias);
			}
			if (option.NormalizeUniqueAlias())
			{
				this.AddNormalizer(NormalizationOptions.UniqueAlias);
			}
			// The two substitution passes differ only in the rule set they use. The primary rules
			// run before the secondary ones when both flags are set.
			if (option.NormalizedFunctionSubstitute())
			{
				this.AddNormalizer(NormalizationOptions.FunctionSubstitute);
			}
			if (option.NormalizedCoreFunctionSubstitute())
			{
				this.AddNormalizer(NormalizationOptions.CoreFunctionSubstitute);
			}
			if (option.NormalizeResolveTableAlias())
			{
				this.AddNormalizer(NormalizationOptions.ResolveTableAlias);
			}
			if (option.NormalizeDummyTable())
			{
				this.AddNormalizer(NormalizationOptions.DummyTable);
			}
			if (option.NormalizeResolveObjectNames())
			{
				this.AddNormalizer(NormalizationOptions.ResolveObjectNames);
			}
			if (option.NormalizeEmptyGroupBy())
			{
				this.AddNormalizer(NormalizationOptions.EmptyGroupBy);
			}
			if (option.NormalizeFullOuterJoin())
			{
				this.AddNormalizer(NormalizationOptions.FullOuterJoin);
			}
			if (option.NormalizeReplaceAliasInProjection())
			{
				this.AddNormalizer(NormalizationOptions.ReplaceAliasInProjection);
			}
		}

		/// <summary>
		/// Creates one step for the given option and appends it to the list. Each step receives the
		/// pipeline's metadata and error list. An option with no matching case falls to the default
		/// branch and adds nothing.
		/// </summary>
		private void AddNormalizer(NormalizationOptions options)
		{
			switch (options)
			{
			default:
				return;
			// All four implicit-join options share one class. The option itself is passed along,
			// and that class uses it to pick the join type.
			case NormalizationOptions.ImplicitCommaJoin:
			case NormalizationOptions.ImplicitNaturalJoin:
			case NormalizationOptions.ImplicitCrossJoin:
			case NormalizationOptions.ImplicitInnerJoin:
				this.normalizers.Add(new ImplicitJoinNormalizer(options, this.metadata, this.errors));
				return;
			case NormalizationOptions.TableExprWithQuery:
				this.normalizers.Add(new TableExprQueryNormalizer(this.metadata, this.errors));
				return;
			case NormalizationOptions.CriteriaWithSubQuery:
				this.normalizers.Add(new CriteriaSubQueryNormalizer(this.metadata, this.errors));
				return;
			case NormalizationOptions.CriteriaWithNot:
				this.normalizers.Add(new CriteriaNotNormalizer(this.metadata, this.errors));
				return;
			case NormalizationOptions.Criteria:
				this.normalizers.Add(new CriteriaNormalizer(this.metadata, this.errors));
				return;
			case NormalizationOptions.ResolveTableAlias:
				this.normalizers.Add(new TableAliasResolver(this.metadata, this.errors));
				return;
			case NormalizationOptions.FixUniqueAlias:
				this.normalizers.Add(new UniqueAliasFixer(this.metadata, this.errors));
				return;
			case NormalizationOptions.UniqueAlias:
				this.normalizers.Add(new UniqueAliasNormalizer(this.metadata, this.errors));
				return;
			case NormalizationOptions.CriteriaInJoin:
				this.normalizers.Add(new CriteriaInJoinNormalizer(this.metadata, this.errors));
				return;
			case NormalizationOptions.OperationExpression:
				this.normalizers.Add(new OperationExpressionNormalizer(this.metadata, this.errors));
				return;
			case NormalizationOptions.AppendNestedQueryTableName:
				this.normalizers.Add(new NestedQueryTableNameNormalizer(this.metadata, this.errors));
				return;
			case NormalizationOptions.RightJoin:
				this.normalizers.Add(new RightJoinNormalizer(this.metadata, this.errors));
				return;
			case NormalizationOptions.MinimizeCriteria:
				this.normalizers.Add(new MinimizeCriteriaNormalizer(this.metadata, this.errors));
				return;
			case NormalizationOptions.ConstantColumn:
				this.normalizers.Add(new ConstantColumnNormalizer(this.metadata, this.errors));
				return;
			case NormalizationOptions.EmptyGroupBy:
				this.normalizers.Add(new EmptyGroupByNormalizer(this.metadata, this.errors));
				return;
			case NormalizationOptions.FormulaAlias:
				this.normalizers.Add(new FormulaAliasNormalizer(this.metadata, this.errors));
				return;
			case NormalizationOptions.NestedJoin:
				this.normalizers.Add(new NestedJoinNormalizer(this.metadata, this.errors));
				return;
			case NormalizationOptions.Distinct:
				this.normalizers.Add(new DistinctNormalizer(this.metadata, this.errors));
				return;
			case NormalizationOptions.Count_Distinct:
				this.normalizers.Add(new CountDistinctNormalizer(this.metadata, this.errors));
				return;
			case NormalizationOptions.PredictTrue:
				this.normalizers.Add(new PredictTrueNormalizer(this.metadata, this.errors));
				return;
			case NormalizationOptions.EquiInnerJoin:
				this.normalizers.Add(new EquiInnerJoinNormalizer(this.metadata, this.errors));
				return;
			// The full-outer-join option is served by EquiJoinNormalizer.
			case NormalizationOptions.FullOuterJoin:
				this.normalizers.Add(new EquiJoinNormalizer(this.metadata, this.errors));
				return;
			case NormalizationOptions.SemiAntiJoinIN:
				this.normalizers.Add(new SemiJoinInRewriter(this.metadata, this.errors));
				return;
			case NormalizationOptions.SemiAntiJoinEXISTS:
				this.normalizers.Add(new SemiJoinExistsRewriter(this.metadata, this.errors));
				return;
			// Both substitute options create ColumnMappingNormalizer. Only the option passed and
			// the registry rule set, primary or secondary, differ.
			case NormalizationOptions.FunctionSubstitute:
				this.normalizers.Add(new ColumnMappingNormalizer(NormalizationOptions.FunctionSubstitute, this.metadata, this.errors, NormalizationRegistry.PrimaryRules));
				return;
			case NormalizationOptions.CoreFunctionSubstitute:
				this.normalizers.Add(new ColumnMappingNormalizer(NormalizationOptions.CoreFunctionSubstitute, this.metadata, this.errors, NormalizationRegistry.SecondaryRules));
				return;
			case NormalizationOptions.RemoveDistinctIfColumnUnique:
				this.normalizers.Add(new DistinctRemovalNormalizer(this.metadata, this.errors));
				return;
			case NormalizationOptions.StrExprOrderBy:
				this.normalizers.Add(new OrderByExpressionNormalizer(this.metadata, this.errors));
				return;
			case NormalizationOptions.WrapSubExpr:
				this.normalizers.Add(new SubExpressionWrapNormalizer(this.metadata, this.errors));
				return;
			case NormalizationOptions.ConcatFlatten:
				this.normalizers.Add(new ConcatFlattenNormalizer(this.metadata, this.errors));
				return;
			case NormalizationOptions.ExpandAsterisk:
				this.normalizers.Add(new AsteriskExpandNormalizer(this.metadata, this.errors));
				return;
			case NormalizationOptions.AnonymousAlias:
				this.normalizers.Add(new AnonymousAliasNormalizer(this.metadata, this.errors));
				return;
			// The group-by and order-by variants share one class. The option passed in tells that
			// class which clause to work on.
			case NormalizationOptions.ReplaceAliasInGroupBy:
			case NormalizationOptions.ReplaceAliasInOrderBy:
				this.normalizers.Add(new GroupByAliasNormalizer(this.metadata, this.errors, options));
				return;
			case NormalizationOptions.ReplaceByAliasInGroupBy:
			case NormalizationOptions.ReplaceByAliasInOrderBy:
				this.normalizers.Add(new GroupByAliasSubstituteNormalizer(this.metadata, this.errors, options));
				return;
			// This is the only step built without the metadata.
			case NormalizationOptions.DummyTable:
				this.normalizers.Add(new DummyTableNormalizer(this.errors));
				return;
			case NormalizationOptions.ResolveObjectNames:
				this.normalizers.Add(new ObjectNameResolver(this.metadata, this.errors));
				return;
			case NormalizationOptions.ReplaceAliasInProjection:
				this.normalizers.Add(new ObjectNameQualifier(this.metadata, this.errors));
				return;
			}
		}
	}

	/// <summary>
	/// Rewrites one kind of implicit join, selected by the option given at construction, by running
	/// a JoinChainRewriter chain on the statement.
	/// </summary>
	internal sealed class ImplicitJoinNormalizer : NormalizerBase
	{
		/// <summary>
		/// The pipeline's shared error list. It is handed to every rewriter this step builds.
		/// </summary>
		private IList<Exception> errors;

		public ImplicitJoinNormalizer(NormalizationOptions options, IDataMetadata metadata, IList<Exception> errors)
			: base(options, metadata)
		{
			this.errors = errors;
		}

		protected internal override void Apply(SqlStatement statement)
		{
			// A cross join uses JoinChainRewriter on its own. Natural, comma and inner joins add a
			// JoinToConditionRewriter as the next link, so that rewriter runs on the statement
			// after JoinChainRewriter, unless an ambiguity error stops the chain.
			JoinChainRewriter rewriter = null;
			if (NormalizationOptions.ImplicitCrossJoin == this.options)
			{
				rewriter = new JoinChainRewriter(null, this.errors, JoinType.CROSS);
			}
			else if (NormalizationOptions.ImplicitNaturalJoin == this.options)
			{
				rewriter = new JoinChainRewriter(new JoinToConditionRewriter(null, this.errors), this.errors, JoinType.NATURAL);
			}
			else if (this.options == NormalizationOptions.ImplicitCommaJoin)
			{
				rewriter = new JoinChainRewriter(new JoinToConditionRewriter(null, this.errors), this.errors, JoinType.COMMA);
			}
			else if (NormalizationOptions.ImplicitInnerJoin == this.options)
			{
				rewriter = new JoinChainRewriter(new JoinToConditionRewriter(null, this.errors), this.errors, JoinType.INNER);
			}
			// The rewriter stays null for any option other than the four join kinds, and Apply
			// then leaves the statement unchanged.
			if (rewriter != null)
			{
				// The cast throws InvalidCastException when the statement is not a query.
				// JoinChainRewriter's own Run catches only what its Apply throws, not this cast.
				rewriter.Run((SqlQueryStatement)statement, this.metadata);
			}
		}

		protected internal override bool CanApply(SqlStatement statement)
		{
			return NormalizerBase.IsValidQuery(statement);
		}
	}

	internal sealed class TableExprQueryNormalizer : NormalizerBase
	{
		private IList<Exception> errors;

		internal static char[] SeparatorChars;

		public TableExprQueryNormalizer(IDataMetadata metadata, IList<Exception> errors)
			: base(NormalizationOptions.TableExprWithQuery, metadata)
		{
			this.errors = errors;
		}

		protected internal override void Apply(SqlStatement statement)
		{
			// Builds a three-link chain that runs on the same statement in turn:
			// SubQueryJoinNormalizer, then WildcardExpander, then QueryNormalizer.
			SubQueryJoinNormalizer rewriter = new SubQueryJoinNormalizer(new WildcardExpander(new QueryNormalizer(null, this.errors), this.errors), this.errors);
			rewriter.Run((SqlQueryStatement)statement, this.metadata);
		}

		protected internal override bool CanApply(SqlStatement statement)
		{
			return NormalizerBase.IsValidQuery(statement);
		}
	}

	internal sealed class CriteriaSubQueryNormalizer : NormalizerBase
	{
		private IList<Exception> errors;

		public CriteriaSubQueryNormalizer(IDataMetadata metadata, IList<Exception> errors)
			: base(NormalizationOptions.CriteriaWithSubQuery, metadata)
		{
			this.errors = errors;
		}

		protected internal override void Apply(SqlStatement statement)
		{
			// A single-link chain. The CriteriaWithSubQuery option tells SemiJoinNormalizer which
			// rewrite to perform.
			SemiJoinNormalizer rewriter = new SemiJoinNormalizer(NormalizationOptions.CriteriaWithSubQuery, null, this.errors);
			rewriter.Run((SqlQueryStatement)statement, this.metadata);
		}

		protected internal override bool CanApply(SqlStatement statement)
		{
			return NormalizerBase.IsValidQuery(statement);
		}
	}

	internal sealed class CriteriaNotNormalizer : NormalizerBase
	{
		private IList<Exception> errors;

		public CriteriaNotNormalizer(IDataMetadata metadata, IList<Exception> errors)
			: base(NormalizationOptions.CriteriaWithNot, metadata)
		{
			this.errors = errors;
		}

		protected internal override void Apply(SqlStatement statement)
		{
			// Unlike the chain-based steps, this one rewrites through a modifier that works on a
			// SqlParser built over the statement. Any exception from the modifier is appended to
			// the error list rather than rethrown.
			SqlParser sqlParser = new SqlParser(statement);
			try
			{
				new NotPusher().Modify(sqlParser);
			}
			catch (Exception ex)
			{
				this.errors.Add(ex);
			}
		}

		protected internal override bool CanApply(SqlStatement statement)
		{
			return NormalizerBase.IsValidQuery(statement);
		}
	}

	internal sealed class CriteriaNormalizer : NormalizerBase
	{
		private IList<Exception> errors;

		public CriteriaNormalizer(IDataMetadata metadata, IList<Exception> errors)
			: base(NormalizationOptions.Criteria, metadata)
		{
			this.errors = errors;
		}

		protected internal override void Apply(SqlStatement statement)
		{
			// Same pattern as the NOT step: a new parser over the statement, with exceptions from
			// the operand swapper recorded in the list.
			SqlParser sqlParser = new SqlParser(statement);
			try
			{
				new CriteriaOperandSwapper().Modify(sqlParser);
			}
			catch (Exception ex)
			{
				this.errors.Add(ex);
			}
		}

		protected internal override bool CanApply(SqlStatement statement)
		{
			return NormalizerBase.IsValidQuery(statement);
		}
	}

	internal sealed class TableAliasResolver : NormalizerBase
	{
		private IList<Exception> errors;

		public TableAliasResolver(IDataMetadata metadata, IList<Exception> errors)
			: base(NormalizationOptions.ResolveTableAlias, metadata)
		{
			this.errors = errors;
		}

		protected internal override void Apply(SqlStatement statement)
		{
			// Runs SubQueryJoinNormalizer alone, without the wildcard and query links that the
			// table-expression step chains after it.
			new SubQueryJoinNormalizer(null, this.errors).Run((SqlQueryStatement)statement, this.metadata);
		}

		protected internal override bool CanApply(SqlStatement statement)
		{
			return NormalizerBase.IsValidQuery(statement);
		}
	}

	internal sealed class UniqueAliasFixer : NormalizerBase
	{
		private IList<Exception> errors;

		public UniqueAliasFixer(IDataMetadata metadata, IList<Exception> errors)
			: base(NormalizationOptions.FixUniqueAlias, metadata)
		{
			this.errors = errors;
		}

		protected internal override void Apply(SqlStatement statement)
		{
			try
			{
				UniqueAliasFixer.FixColumns((SqlQueryStatement)statement);
			}
			catch (Exception ex)
			{
				this.errors.Add(ex);
			}
		}

		protected internal override bool CanApply(SqlStatement statement)
		{
			return NormalizerBase.IsValidQuery(statement);
		}

		/// <summary>
		/// Only select statements are changed. Any other query type is returned untouched. The
		/// select's column collection is renamed in place and then set back on the statement.
		/// </summary>
		private static SqlQueryStatement FixColumns(SqlQueryStatement statement)
		{
			if (statement is SqlSelectStatement)
			{
				SqlSelectStatement sqlSelectStatement = (SqlSelectStatement)statement;
				SqlCollection<SqlColumn> sqlCollection = sqlSelectStatement.GetColumns();
				SqlConditionNode sqlConditionNode = sqlSelectStatement.GetHavingClause();
				SqlConditionNode sqlConditionNode2 = sqlSelectStatement.GetCriteria();
				SqlCollection<SqlSortSpecification> sqlCollection2 = sqlSelectStatement.GetOrderBy();
				SqlCollection<SqlGeneralExpression> sqlCollection3 = sqlSelectStatement.GetGroupBy();
				SqlCollection<SqlTable> sqlCollection4 = sqlSelectStatement.GetTables();
				SqlCollection<SqlParameter> sqlCollection5 = sqlSelectStatement.GetParameterList();
				bool fromLast = sqlSelectStatement.GetFromLast();
				SqlGeneralExpression sqlGeneralExpression = sqlSelectStatement.GetLimitExpr();
				SqlGeneralExpression sqlGeneralExpression2 = sqlSelectStatement.GetOffsetExpr();
				// The statement's main table is passed in as the fallback for comparing columns
				// that have no table of their own.
				UniqueAliasFixer.RenameDuplicateAliases(sqlCollection, sqlSelectStatement.GetTable());
				sqlSelectStatement.SetColumns(sqlCollection);
				return sqlSelectStatement;
			}
			return statement;
		}

		/// <summary>
		/// Gives each duplicated alias a numeric suffix equal to how many other columns share it.
		/// Only plain non-wildcard columns and formula columns are renamed. A null column list is
		/// ignored.
		/// </summary>
		private static void RenameDuplicateAliases(SqlCollection<SqlColumn> columns, SqlTable table)
		{
			if (columns == null)
			{
				return;
			}
			// The loop runs from the last column to the first, and a renamed column is written
			// back before lower indexes are checked. For example, three untabled columns all
			// aliased x: the last finds two matches and becomes x2; the middle then matches only
			// the first and becomes x1; the first now matches nothing and stays x.
			for (int i = columns.Size() - 1; i >= 0; i--)
			{
				SqlColumn sqlColumn = columns.Get(i);
				if ((sqlColumn is SqlGeneralColumn && !(sqlColumn is SqlWildcardColumn)) || sqlColumn is SqlFormulaColumn)
				{
					string alias = sqlColumn.GetAlias();
					int num = 0;
					// A column without an alias goes by its name (GetAlias); a null alias is never renamed.
					if (alias != null)
					{
						for (int j = 0; j < columns.Size(); j++)
						{
							SqlColumn sqlColumn2 = columns.Get(j);
							// Every other column with a non-null alias is compared, whatever its
							// type, so wildcard and other columns can still count as duplicates of
							// a renamable column.
							if (j != i && sqlColumn2.GetAlias() != null)
							{
								bool flag = false;
								if (alias.Equals(sqlColumn2.GetAlias()))
								{
									// When both columns have a table, they count as a match only
									// when StringHelper.n returns true for the two table aliases.
									if (sqlColumn2.GetTable() != null && sqlColumn.GetTable() != null)
									{
										string alias2 = sqlColumn2.GetTable().GetAlias();
										string alias3 = sqlColumn.GetTable().GetAlias();
										if (StringHelper.n(alias2, alias3))
										{
											flag = true;
										}
									}
									else if (sqlColumn2.GetTable() != null)
									{
										string alias4 = sqlColumn2.GetTable().GetAlias();
										string alias5 = table.GetAlias();
										if (StringHelper.n(alias4, alias5))
										{
											flag = true;
										}
									}
									else if (sqlColumn.GetTable() != null)
									{
										string alias6 = sqlColumn.GetTable().GetAlias();
										string alias7 = table.GetAlias();
										if (StringHelper.n(alias6, alias7))
										{
											flag = true;
										}
									}
									else
									{
										flag = true;
									}
								}
								if (flag)
								{
									num++;
								}
							}
						}
					}
					// The suffix is the number of matches, not the column's position. Any column
					// with no match keeps its alias.
					if (num > 0)
					{
						string alias8 = alias + num;
						// A new column object replaces the old one at index i. A plain column
						// keeps its table, name and value expression; a formula column keeps its
						// name, parameters and OVER clause. Only the alias changes.
						if (sqlColumn is SqlGeneralColumn)
						{
							sqlColumn = new SqlGeneralColumn(sqlColumn.GetTable(), sqlColumn.GetColumnName(), alias8, sqlColumn.GetValueExpr());
						}
						else if (sqlColumn is SqlFormulaColumn)
						{
							sqlColumn = new SqlFormulaColumn(sqlColumn.GetColumnName(), alias8, ((SqlFormulaColumn)sqlColumn).GetParameters(), ((SqlFormulaColumn)sqlColumn).GetOverClause());
						}
						columns.Set(i, sqlColumn);
					}
				}
			}
		}
	}

	internal sealed class UniqueAliasNormalizer : NormalizerBase
	{
		private IList<Exception> errors;

		public UniqueAliasNormalizer(IDataMetadata metadata, IList<Exception> errors)
			: base(NormalizationOptions.UniqueAlias, metadata)
		{
			this.errors = errors;
		}

		protected internal override void Apply(SqlStatement statement)
		{
			// Duplicate aliases across the whole query are handled by a single-link
			// DuplicateAliasRenamer chain. The static select-only renaming above is used only by
			// the separate fix-unique-alias step.
			DuplicateAliasRenamer rewriter = new DuplicateAliasRenamer(null, this.errors);
			rewriter.Run((SqlQueryStatement)statement, this.metadata);
		}

		protected internal override bool CanApply(SqlStatement statement)
		{
			return NormalizerBase.IsValidQuery(statement);
		}
	}

	internal sealed class CriteriaInJoinNormalizer : NormalizerBase
	{
		private IList<Exception> errors;

		public CriteriaInJoinNormalizer(IDataMetadata metadata, IList<Exception> errors)
			: base(NormalizationOptions.CriteriaInJoin, metadata)
		{
			this.errors = errors;
		}

		protected internal override void Apply(SqlStatement statement)
		{
			// A single-link chain that hands the query to InnerJoinFlattener.
			InnerJoinFlattener rewriter = new InnerJoinFlattener(null, this.errors);
			rewriter.Run((SqlQueryStatement)statement, this.metadata);
		}

		protected internal override bool CanApply(SqlStatement statement)
		{
			return NormalizerBase.IsValidQuery(statement);
		}
	}

	internal sealed class OperationExpressionNormalizer : NormalizerBase
	{
		private IList<Exception> errors;

		public OperationExpressionNormalizer(IDataMetadata metadata, IList<Exception> errors)
			: base(NormalizationOptions.OperationExpression, metadata)
		{
			this.errors = errors;
		}

		protected internal override void Apply(SqlStatement statement)
		{
			try
			{
				OperationFormulaModifier modifier = new OperationFormulaModifier();
				modifier.Modify(new SqlParser(statement));
			}
			catch (Exception ex)
			{
				this.errors.Add(ex);
			}
		}

		protected internal override bool CanApply(SqlStatement statement)
		{
			// This step also accepts update statements, unlike the steps that require
			// IsValidQuery. Its Apply needs no cast because it builds the parser directly on the
			// statement.
			return statement is SqlQueryStatement || statement is SqlUpdateStatement;
		}
	}

	internal sealed class NestedQueryTableNameNormalizer : NormalizerBase
	{
		private IList<Exception> errors;

		public NestedQueryTableNameNormalizer(IDataMetadata metadata, IList<Exception> errors)
			: base(NormalizationOptions.AppendNestedQueryTableName, metadata)
		{
			this.errors = errors;
		}

		protected internal override void Apply(SqlStatement statement)
		{
			ColumnQualifier rewriter = new ColumnQualifier(null, this.errors);
			// The statement is passed uncast, because ChainedNormalizer.Run takes any
			// SqlStatement.
			rewriter.Run(statement, this.metadata);
		}

		protected internal override bool CanApply(SqlStatement statement)
		{
			if (!NormalizerBase.IsValidQuery(statement))
			{
				return false;
			}
			SqlQueryStatement sqlQueryStatement = (SqlQueryStatement)statement;
			// Skipped for a select whose main table is a source table when the select reads
			// exactly one table. Every other valid query is accepted.
			if (sqlQueryStatement is SqlSelectStatement && sqlQueryStatement.GetTable().IsSourceTable() && ((SqlSelectStatement)sqlQueryStatement).GetTables().Size() == 1)
			{
				return false;
			}
			return true;
		}
	}

	internal sealed class RightJoinNormalizer : NormalizerBase
	{
		private IList<Exception> errors;

		public RightJoinNormalizer(IDataMetadata metadata, IList<Exception> errors)
			: base(NormalizationOptions.RightJoin, metadata)
		{
			this.errors = errors;
		}

		protected internal override void Apply(SqlStatement statement)
		{
			RightJoinRewriter rewriter = new RightJoinRewriter(null, this.errors);
			rewriter.Run((SqlQueryStatement)statement, this.metadata);
		}

		protected internal override bool CanApply(SqlStatement statement)
		{
			return NormalizerBase.IsValidQuery(statement);
		}
	}

	internal sealed class MinimizeCriteriaNormalizer : NormalizerBase
	{
		private IList<Exception> errors;

		public MinimizeCriteriaNormalizer(IDataMetadata metadata, IList<Exception> errors)
			: base(NormalizationOptions.MinimizeCriteria, metadata)
		{
			this.errors = errors;
		}

		protected internal override void Apply(SqlStatement statement)
		{
			try
			{
				new ConditionSimplifier().Modify(new SqlParser(statement));
			}
			catch (Exception ex)
			{
				this.errors.Add(ex);
			}
		}

		protected internal override bool CanApply(SqlStatement statement)
		{
			return NormalizerBase.IsValidQuery(statement);
		}
	}

	internal sealed class ConstantColumnNormalizer : NormalizerBase
	{
		private IList<Exception> errors;

		public ConstantColumnNormalizer(IDataMetadata metadata, IList<Exception> errors)
			: base(NormalizationOptions.ConstantColumn, metadata)
		{
			this.errors = errors;
		}

		protected internal override void Apply(SqlStatement statement)
		{
			// A single-link chain that runs AggregateSimplifier on the query.
			AggregateSimplifier rewriter = new AggregateSimplifier(null, this.errors);
			rewriter.Run((SqlQueryStatement)statement, this.metadata);
		}

		protected internal override bool CanApply(SqlStatement statement)
		{
			return NormalizerBase.IsValidQuery(statement);
		}
	}

	internal sealed class EmptyGroupByNormalizer : NormalizerBase
	{
		private IList<Exception> errors;

		public EmptyGroupByNormalizer(IDataMetadata metadata, IList<Exception> errors)
			: base(NormalizationOptions.EmptyGroupBy, metadata)
		{
			this.errors = errors;
		}

		protected internal override void Apply(SqlStatement statement)
		{
			// A single-link chain. Like the column qualifier, it is passed the statement uncast.
			new EmptyGroupByRemover(null, this.errors).Run(statement, this.metadata);
		}

		protected internal override bool CanApply(SqlStatement statement)
		{
			// The && order matters here: the casts happen only after IsValidQuery has passed. The
			// step applies only when the query has exactly one GROUP BY expression. A null list,
			// an empty list or two or more expressions all skip it.
			return NormalizerBase.IsValidQuery(statement) && ((SqlQueryStatement)statement).GetGroupBy() != null && ((SqlQueryStatement)statement).GetGroupBy().Size() == 1;
		}
	}

	internal sealed class FormulaAliasNormalizer : NormalizerBase
	{
		private IList<Exception> errors;

		public FormulaAliasNormalizer(IDataMetadata metadata, IList<Exception> errors)
			: base(NormalizationOptions.FormulaAlias, metadata)
		{
			this.errors = errors;
		}

		protected internal override void Apply(SqlStatement statement)
		{
			try
			{
				new UnaliasedColumnNamer().Modify(new SqlParser(statement));
			}
			catch (Exception ex)
			{
				this.errors.Add(ex);
			}
		}

		protected internal override bool CanApply(SqlStatement statement)
		{
			// This check does not use IsValidQuery. It accepts any query statement that has at
			// least one column, and an empty column list skips the step.
			if (!(statement is SqlQueryStatement))
			{
				return false;
			}
			if (statement.GetColumns().Size() == 0)
			{
				return false;
			}
			return true;
		}
	}

	internal sealed class NestedJoinNormalizer : NormalizerBase
	{
		private IList<Exception> errors;

		public NestedJoinNormalizer(IDataMetadata metadata, IList<Exception> errors)
			: base(NormalizationOptions.NestedJoin, metadata)
		{
			this.errors = errors;
		}

		protected internal override void Apply(SqlStatement statement)
		{
			// A single-link chain that runs TableNormalizer on the query.
			TableNormalizer rewriter = new TableNormalizer(null, this.errors);
			rewriter.Run((SqlQueryStatement)statement, this.metadata);
		}

		protected internal override bool CanApply(SqlStatement statement)
		{
			return NormalizerBase.IsValidQuery(statement);
		}
	}

	internal sealed class DistinctNormalizer : NormalizerBase
	{
		private IList<Exception> errors;

		public DistinctNormalizer(IDataMetadata metadata, IList<Exception> errors)
			: base(NormalizationOptions.Distinct, metadata)
		{
			this.errors = errors;
		}

		protected internal override void Apply(SqlStatement statement)
		{
			// Builds a chain of WildcardExpander (constructed with the extra true flag), then
			// DistinctConstantRewriter, then DistinctToGroupByRewriter. Each link runs in turn on
			// the same statement.
			WildcardExpander rewriter = new WildcardExpander(new DistinctConstantRewriter(new DistinctToGroupByRewriter(null, this.errors), this.errors), this.errors, true);
			rewriter.Run((SqlQueryStatement)statement, this.metadata);
		}

		protected internal override bool CanApply(SqlStatement statement)
		{
			// Walks the statement with a visitor to decide whether the step applies. If the walk
			// throws, the exception is recorded and HasDistinct is still read from whatever the
			// visitor gathered before the failure.
			SubqueryDetectorVisitor visitor = new SubqueryDetectorVisitor();
			try
			{
				statement.Accept(visitor);
			}
			catch (Exception ex)
			{
				this.errors.Add(ex);
			}
			return visitor.HasDistinct();
		}
	}

	internal sealed class CountDistinctNormalizer : NormalizerBase
	{
		private IList<Exception> errors;

		public CountDistinctNormalizer(IDataMetadata metadata, IList<Exception> errors)
			: base(NormalizationOptions.Count_Distinct, metadata)
		{
			this.errors = errors;
		}

		protected internal override void Apply(SqlStatement statement)
		{
			// A single-link chain that runs CountDistinctRewriter on the query.
			CountDistinctRewriter rewriter = new CountDistinctRewriter(null, this.errors);
			rewriter.Run((SqlQueryStatement)statement, this.metadata);
		}

		protected internal override bool CanApply(SqlStatement statement)
		{
			return NormalizerBase.IsValidQuery(statement);
		}
	}

	internal sealed class PredictTrueNormalizer : NormalizerBase
	{
		private IList<Exception> errors;

		public PredictTrueNormalizer(IDataMetadata metadata, IList<Exception> errors)
			: base(NormalizationOptions.PredictTrue, metadata)
		{
			this.errors = errors;
		}

		protected internal override void Apply(SqlStatement statement)
		{
			try
			{
				// The cast to a query statement, and the select cast inside SimplifyPredicates,
				// both run inside the try block. A failure in either is recorded in the error list
				// instead of escaping.
				PredictTrueNormalizer.SimplifyPredicates((SqlQueryStatement)statement);
			}
			catch (Exception ex)
			{
				this.errors.Add(ex);
			}
		}

		protected internal override bool CanApply(SqlStatement statement)
		{
			return NormalizerBase.IsValidQuery(statement);
		}

		/// <summary>
		/// A union is handled by recursing into its left and right sides, so nested unions are
		/// reached at any depth. Any other query is cast to a select, which throws for types that
		/// are not selects. The WHERE and HAVING conditions are rewritten only when they are
		/// present.
		/// </summary>
		private static SqlQueryStatement SimplifyPredicates(SqlQueryStatement statement)
		{
			if (statement is SqlSelectUnionStatement)
			{
				PredictTrueNormalizer.SimplifyPredicates(((SqlSelectUnionStatement)statement).GetLeft());
				PredictTrueNormalizer.SimplifyPredicates(((SqlSelectUnionStatement)statement).GetRight());
				return statement;
			}
			SqlSelectStatement sqlSelectStatement = (SqlSelectStatement)statement;
			// One rewriter serves both clauses. GetResult is read straight after each TryRewrite,
			// before the rewriter is reused for HAVING, and its result is cast back to a condition
			// node.
			PredicateRewriter rewriter = new PredicateRewriter();
			SqlConditionNode criteria = sqlSelectStatement.GetCriteria();
			if (criteria != null)
			{
				rewriter.TryRewrite(criteria);
				sqlSelectStatement.SetCriteria((SqlConditionNode)rewriter.GetResult());
			}
			criteria = sqlSelectStatement.GetHavingClause();
			if (criteria != null)
			{
				rewriter.TryRewrite(criteria);
				sqlSelectStatement.SetHavingClause((SqlConditionNode)rewriter.GetResult());
			}
			return sqlSelectStatement;
		}
	}

	internal sealed class EquiInnerJoinNormalizer : NormalizerBase
	{
		private IList<Exception> errors;

		public EquiInnerJoinNormalizer(IDataMetadata metadata, IList<Exception> errors)
			: base(NormalizationOptions.EquiInnerJoin, metadata)
		{
			this.errors = errors;
		}

		protected internal override void Apply(SqlStatement statement)
		{
			// A single-link chain with the same JoinToConditionRewriter that the implicit-join
			// step chains after JoinChainRewriter, run here on its own.
			JoinToConditionRewriter rewriter = new JoinToConditionRewriter(null, this.errors);
			rewriter.Run((SqlQueryStatement)statement, this.metadata);
		}

		protected internal override bool CanApply(SqlStatement statement)
		{
			return NormalizerBase.IsValidQuery(statement);
		}
	}
}
