/*
 * Rewrites a parsed SQL statement in place by running an ordered list of normalization stages
 * chosen from a NormalizationOption. NormalizationPipeline turns each enabled option into one
 * NormalizationRule subclass and appends them in a fixed order. It then calls Process on each
 * against the same SqlStatement, so every stage sees the output of the stages before it. All
 * stages share the pipeline's IDataMetadata and its error list, and many of them catch exceptions
 * from their rewriter and add them to that list instead of throwing. Most stages build a rewriter
 * and either call Run with the metadata or call Modify on a new SqlParser over the statement;
 * UniqueAliasFixStage and PredictTrueStage do their rewriting with private helpers in this file.
 */
namespace DataAccess
{
	using System;
	using System.Collections.Generic;
	using EvdeFen.Sql;


	/// <summary>
	/// Holds the option set, the shared metadata and error list, and the stage list built from
	/// them. Normalize is the only public method and does both the building and the running.
	/// </summary>
	internal sealed class NormalizationPipeline
	{

		private readonly NormalizationOption normalizationOption;

		/// <summary>
		/// The same list object is handed to every stage, so errors recorded by any stage end up in
		/// the caller's list.
		/// </summary>
		private readonly IList<Exception> errorStack;

		private readonly IDataMetadata metadata;

		/// <summary>
		/// Filled by AddStages at the start of Normalize and run in insertion order, so the order
		/// of the if-blocks in AddStages is the execution order.
		/// </summary>
		private ItemList2<NormalizationRule> stages = new ItemList2<NormalizationRule>();

		public NormalizationPipeline(NormalizationOption normalizationOption, IDataMetadata metadata, IList<Exception> errorStack)
		{
			this.normalizationOption = normalizationOption;
			this.errorStack = errorStack;
			this.metadata = metadata;
		}

		/// <summary>
		/// Builds the stage list from the stored options, then runs each stage's Process on the
		/// same statement object. The statement is changed in place and nothing is returned. When
		/// NormalizationLog.S is true, the statement text is printed before the first stage and
		/// again after each stage, labelled with that stage's GetOptions value, so each change can
		/// be traced to the stage that made it.
		/// </summary>
		public void Normalize(SqlStatement sqlStatement)
		{
			AddStages(normalizationOption);

			if (NormalizationLog.S)
			{
				Console.Out.WriteLine("***** Entering normalization *****");
				Console.Out.WriteLine(sqlStatement.ToString());
			}
			// Stages are visited in the order they were appended. If a stage's Process throws, the
			// exception leaves this method, later stages do not run, and the using block still
			// disposes the enumerator.
			using (ItemEnumerator<NormalizationRule> atB = stages.i())
			{
				while (atB.MoveNext())
				{
					NormalizationRule eachProcessor = atB.Current;
					eachProcessor.Process(sqlStatement);
					if (NormalizationLog.S)
					{
						Console.Out.WriteLine("*****After <" + eachProcessor.GetOptions() + "> *****");
						Console.Out.WriteLine(sqlStatement.ToString());
					}
				}
			}
		}

		/// <summary>
		/// Maps each enabled option to a stage. The first four checks form one else-if chain, so at
		/// most one implicit-join stage is added, with comma join taking precedence: if both the
		/// comma-join and inner-join options are on, only the comma-join stage is added. Every
		/// later check is independent, and its position fixes when that stage runs relative to the
		/// others.
		/// </summary>
		private void AddStages(NormalizationOption opt)
		{
			if (opt.NormalizeImplicitCommaJoin())
			{
				AddStage(NormalizationOptions.ImplicitCommaJoin);
			}
			else if (opt.NormalizeImplicitNaturalJoin())
			{
				AddStage(NormalizationOptions.ImplicitNaturalJoin);
			}
			else if (opt.NormalizeImplicitCrossJoin())
			{
				AddStage(NormalizationOptions.ImplicitCrossJoin);
			}
			else if (opt.NormalizeImplicitInnerJoin())
			{
				AddStage(NormalizationOptions.ImplicitInnerJoin);
			}
			if (opt.NormalizeConcatFlatten())
			{
				AddStage(NormalizationOptions.ConcatFlatten);
			}
			if (opt.NormalizeOperationExpression())
			{
				AddStage(NormalizationOptions.OperationExpression);
			}
			if (opt.NormalizeAnonymousAlias())
			{
				AddStage(NormalizationOptions.AnonymousAlias);
			}
			if (opt.NormalizeExpandAsterisk())
			{
				AddStage(NormalizationOptions.ExpandAsterisk);
			}
			if (opt.NormalizeNestedQueryTableName())
			{
				AddStage(NormalizationOptions.AppendNestedQueryTableName);
			}
			if (opt.NormalizeRightJoin())
			{
				AddStage(NormalizationOptions.RightJoin);
			}
			if (opt.NormalizeNestedJoin())
			{
				AddStage(NormalizationOptions.NestedJoin);
			}
			if (opt.NormalizeEquiInnerJoin())
			{
				AddStage(NormalizationOptions.EquiInnerJoin);
			}
			if (opt.NormalizeRemoveDistinctIfColumnUnique())
			{
				AddStage(NormalizationOptions.RemoveDistinctIfColumnUnique);
			}
			if (opt.NormalizeStrExprOrderBy())
			{
				AddStage(NormalizationOptions.StrExprOrderBy);
			}
			if (opt.NormalizeCriteriaWithSubQuery())
			{
				AddStage(NormalizationOptions.CriteriaWithSubQuery);
			}
			if (opt.NormalizedSemiAntiJoinEXISTS())
			{
				AddStage(NormalizationOptions.SemiAntiJoinEXISTS);
			}
			if (opt.NormalizedSemiAntiJoinIN())
			{
				AddStage(NormalizationOptions.SemiAntiJoinIN);
			}
			if (opt.NormalizeFormulaAlias())
			{
				AddStage(NormalizationOptions.FormulaAlias);
			}
			if (opt.NormalizeTableExprWithQuery())
			{
				AddStage(NormalizationOptions.TableExprWithQuery);
			}
			if (opt.NormalizeRemoveDistinctIfColumnUnique())
			{
				AddStage(NormalizationOptions.RemoveDistinctIfColumnUnique);
			}
			if (opt.NormalizeConstantColumn())
			{
				AddStage(NormalizationOptions.ConstantColumn);
			}
			if (opt.NormalizeDistinct())
			{
				AddStage(NormalizationOptions.Distinct);
			}
			if (opt.NormalizeReplaceAliasInGroupBy())
			{
				AddStage(NormalizationOptions.ReplaceAliasInGroupBy);
			}
			if (opt.NormalizeReplaceAliasInOrderBy())
			{
				AddStage(NormalizationOptions.ReplaceAliasInOrderBy);
			}
			if (opt.NormalizeReplaceByAliasInGroupBy())
			{
				AddStage(NormalizationOptions.ReplaceByAliasInGroupBy);
			}
			if (opt.NormalizeReplaceByAliasInOrderBy())
			{
				AddStage(NormalizationOptions.ReplaceByAliasInOrderBy);
			}
			if (opt.NormalizeCountDistinct())
			{
				AddStage(NormalizationOptions.Count_Distinct);
			}
			if (opt.NormalizeCriteriaInJoin())
			{
				AddStage(NormalizationOptions.CriteriaInJoin);
			}
			if (opt.NormalizePredictTrue())
			{
				AddStage(NormalizationOptions.PredictTrue);
			}
			if (opt.NormalizeCriteriaWithNot())
			{
				// criteria with Not
				AddStage(NormalizationOptions.CriteriaWithNot);
			}
			if (opt.NormalizeReplaceCaseWithNotIn())
			{
				// replace case with not in to not in
				AddStage(NormalizationOptions.ReplaceCaseWithNotIn);
			}
			// Appended after the CriteriaWithNot and case-with-NOT-IN stages and before
			// MinimizeCriteria, so the minimizer works on the output of all three.
			if (opt.NormalizeCriteria())
			{
				AddStage(NormalizationOptions.Criteria);
			}
			if (opt.NormalizeMinimizeCriteria())
			{
				AddStage(NormalizationOptions.MinimizeCriteria);
			}
			if (opt.NormalizeWrapSubExpr())
			{
				AddStage(NormalizationOptions.WrapSubExpr);
			}
			// Appended before UniqueAlias, so duplicate select-list aliases have already been
			// renamed by UniqueAliasFixStage when UniqueAliasRewriter runs.
			if (opt.NormalizeFixUniqueAlias())
			{
				AddStage(NormalizationOptions.FixUniqueAlias);
			}
			if (opt.NormalizeUniqueAlias())
			{
				AddStage(NormalizationOptions.UniqueAlias);
			}
			if (opt.NormalizedFunctionSubstitute())
			{
				AddStage(NormalizationOptions.FunctionSubstitute);
			}
			if (opt.NormalizedCoreFunctionSubstitute())
			{
				AddStage(NormalizationOptions.CoreFunctionSubstitute);
			}
			if (opt.NormalizeResolveTableAlias())
			{
				AddStage(NormalizationOptions.ResolveTableAlias);
			}
			if (opt.NormalizeDummyTable())
			{
				AddStage(NormalizationOptions.DummyTable);
			}
			if (opt.NormalizeResolveObjectNames())
			{
				AddStage(NormalizationOptions.ResolveObjectNames);
			}
			// This option adds the AnnotateTableName stage, so the option method and the stage
			// value have different names.
			if (opt.NormalizeResolveSingleTableNames())
			{
				AddStage(NormalizationOptions.AnnotateTableName);
			}
			if (opt.NormalizeEmptyGroupBy())
			{
				AddStage(NormalizationOptions.EmptyGroupBy);
			}
			// AddStage backs this option with EquiJoinRule.
			if (opt.NormalizeFullOuterJoin())
			{
				AddStage(NormalizationOptions.FullOuterJoin);
			}
			if (opt.NormalizeReplaceAliasInProjection())
			{
				AddStage(NormalizationOptions.ReplaceAliasInProjection);
			}
			if (opt.NormalizeReplaceOrLogicalOperatorWithInClause())
			{
				AddStage(NormalizationOptions.ReplaceOrLogicalOperatorWithInClause);
			}
		}

		/// <summary>
		/// Creates the NormalizationRule for one option and appends it to stages. Some options
		/// share a class: the four implicit joins, the two alias-in-clause replacements, the two
		/// replace-by-alias ones and the two function substitutions. For these, n is passed in so
		/// one class can serve each option. A value with no case falls to default and adds nothing,
		/// so a new option needs a case here as well as a check in AddStages.
		/// </summary>
		private void AddStage(NormalizationOptions n)
		{
			switch (n)
			{
				case NormalizationOptions.ImplicitCommaJoin:
				case NormalizationOptions.ImplicitNaturalJoin:
				case NormalizationOptions.ImplicitCrossJoin:
				case NormalizationOptions.ImplicitInnerJoin:
					// One class covers all four implicit-join options; it reads its Options value
					// back in ApplyRule to pick the join type.
					stages.Add(new ImplicitJoinStage(n, metadata, errorStack));
					break;
				case NormalizationOptions.TableExprWithQuery:
					stages.Add(new TableExprQueryStage(n, metadata, errorStack));
					break;
				case NormalizationOptions.CriteriaWithSubQuery:
					stages.Add(new CriteriaSubQueryStage(metadata, errorStack));
					break;
				case NormalizationOptions.CriteriaWithNot:
					stages.Add(new CriteriaNotStage(metadata, errorStack));
					break;
				case NormalizationOptions.ReplaceCaseWithNotIn:
					stages.Add(new CaseNotInStage(metadata, errorStack));
					break;
				case NormalizationOptions.Criteria:
					stages.Add(new CriteriaStage(metadata, errorStack));
					break;
				case NormalizationOptions.ResolveTableAlias:
					stages.Add(new TableAliasResolveStage(metadata, errorStack));
					break;
				case NormalizationOptions.FixUniqueAlias:
					stages.Add(new UniqueAliasFixStage(metadata, errorStack));
					break;
				case NormalizationOptions.UniqueAlias:
					stages.Add(new UniqueAliasStage(metadata, errorStack));
					break;
				case NormalizationOptions.CriteriaInJoin:
					stages.Add(new CriteriaInJoinStage(metadata, errorStack));
					break;
				case NormalizationOptions.OperationExpression:
					stages.Add(new OperationExpressionStage(metadata, errorStack));
					break;
				case NormalizationOptions.AppendNestedQueryTableName:
					stages.Add(new NestedQueryTableNameStage(metadata, errorStack));
					break;
				case NormalizationOptions.RightJoin:
					stages.Add(new RightJoinStage(metadata, errorStack));
					break;
				case NormalizationOptions.MinimizeCriteria:
					stages.Add(new MinimizeCriteriaStage(metadata, errorStack));
					break;
				case NormalizationOptions.ConstantColumn:
					stages.Add(new ConstantColumnStage(metadata, errorStack));
					break;
				case NormalizationOptions.EmptyGroupBy:
					stages.Add(new EmptyGroupByStage(metadata, errorStack));
					break;
				case NormalizationOptions.FormulaAlias:
					stages.Add(new FormulaAliasStage(metadata, errorStack));
					break;
				case NormalizationOptions.NestedJoin:
					stages.Add(new NestedJoinStage(metadata, errorStack));
					break;
				case NormalizationOptions.Distinct:
					stages.Add(new DistinctStage(metadata, errorStack));
					break;
				case NormalizationOptions.Count_Distinct:
					stages.Add(new CountDistinctStage(metadata, errorStack));
					break;
				case NormalizationOptions.PredictTrue:
					stages.Add(new PredictTrueStage(metadata, errorStack));
					break;
				case NormalizationOptions.EquiInnerJoin:
					stages.Add(new EquiInnerJoinRule(metadata, errorStack));
					break;
				case NormalizationOptions.FullOuterJoin:
					stages.Add(new EquiJoinRule(metadata, errorStack));
					break;
				case NormalizationOptions.SemiAntiJoinIN:
					stages.Add(new SemiAntiJoinInRule(metadata, errorStack));
					break;
				case NormalizationOptions.SemiAntiJoinEXISTS:
					stages.Add(new SemiAntiJoinExistsRule(metadata, errorStack));
					break;
				case NormalizationOptions.FunctionSubstitute:
					// Both function-substitution options use SelectRewriteRule and differ only in
					// the option value and the FunctionSubstitutionMaps member passed.
					stages.Add(new SelectRewriteRule(n, metadata, errorStack, FunctionSubstitutionMaps.d));
					break;
				case NormalizationOptions.CoreFunctionSubstitute:
					stages.Add(new SelectRewriteRule(n, metadata, errorStack, FunctionSubstitutionMaps.K));
					break;
				case NormalizationOptions.RemoveDistinctIfColumnUnique:
					stages.Add(new RemoveDistinctRule(metadata, errorStack));
					break;
				case NormalizationOptions.StrExprOrderBy:
					stages.Add(new StrExprOrderByRule(metadata, errorStack));
					break;
				case NormalizationOptions.WrapSubExpr:
					stages.Add(new WrapSubExpressionRule(metadata, errorStack));
					break;
				case NormalizationOptions.ConcatFlatten:
					stages.Add(new ConcatFlattenRule(metadata, errorStack));
					break;
				case NormalizationOptions.ExpandAsterisk:
					stages.Add(new ExpandAsteriskRule(metadata, errorStack));
					break;
				case NormalizationOptions.AnonymousAlias:
					stages.Add(new AnonymousAliasRule(metadata, errorStack));
					break;
				case NormalizationOptions.ReplaceAliasInGroupBy:
				case NormalizationOptions.ReplaceAliasInOrderBy:
					// n is passed so a single class can be built for either the GROUP BY or the
					// ORDER BY option.
					stages.Add(new ReplaceAliasInGroupByRule(metadata, errorStack, n));
					break;
				case NormalizationOptions.ReplaceByAliasInGroupBy:
				case NormalizationOptions.ReplaceByAliasInOrderBy:
					stages.Add(new ReplaceByAliasInGroupByRule(metadata, errorStack, n));
					break;
				case NormalizationOptions.DummyTable:
					// Unlike every other stage here, this one is built without the metadata.
					stages.Add(new DummyTableRule(errorStack));
					break;
				case NormalizationOptions.ResolveObjectNames:
					stages.Add(new ResolveObjectNamesRule(metadata, errorStack));
					break;
				case NormalizationOptions.AnnotateTableName:
					stages.Add(new AnnotateTableNameRule(metadata, errorStack));
					break;
				case NormalizationOptions.ReplaceAliasInProjection:
					stages.Add(new ReplaceAliasInProjectionRule(metadata, errorStack));
					break;
				case NormalizationOptions.ReplaceOrLogicalOperatorWithInClause:
					stages.Add(new OrToInClauseRule(metadata, errorStack));
					break;
				default:
					break;
			}
		}

	}

	/// <summary>
	/// Rewrites implicit joins with a JoinRewriter whose join type comes from the option the stage
	/// was built with.
	/// </summary>
	internal sealed class ImplicitJoinStage : NormalizationRule
	{

		public ImplicitJoinStage(NormalizationOptions optionEnum, IDataMetadata metadata, IList<Exception> errorStack)
			: base(optionEnum, metadata, errorStack)
		{
		}

		/// <summary>
		/// Chooses the rewriter by comparing Options with the four implicit-join values. Cross join
		/// gets a null first argument, while natural, comma and inner join each get an
		/// ImplicitTableSource built with a null first argument. For any other option the method
		/// returns without touching the statement. The cast to SqlQueryStatement throws
		/// InvalidCastException for other statement types, and exceptions from Run are not caught
		/// here.
		/// </summary>
		protected internal override void ApplyRule(SqlStatement sqlStatement)
		{
			JoinRewriter joinTypeAssigner = null;
			if (NormalizationOptions.ImplicitCrossJoin == Options)
			{
				joinTypeAssigner = new JoinRewriter(null, Errors, JoinType.CROSS);
			}
			else if (NormalizationOptions.ImplicitNaturalJoin == Options)
			{
				joinTypeAssigner = new JoinRewriter(new ImplicitTableSource(null, Errors), Errors, JoinType.NATURAL);
			}
			else if (NormalizationOptions.ImplicitCommaJoin == Options)
			{
				joinTypeAssigner = new JoinRewriter(new ImplicitTableSource(null, Errors), Errors, JoinType.COMMA);
			}
			else if (NormalizationOptions.ImplicitInnerJoin == Options)
			{
				joinTypeAssigner = new JoinRewriter(new ImplicitTableSource(null, Errors), Errors, JoinType.INNER);
			}
			if (joinTypeAssigner == null)
			{
				return;
			}
			joinTypeAssigner.Run((SqlQueryStatement)sqlStatement, Metadata);
		}

		protected internal override bool ShouldApply(SqlStatement aStatement)
		{
			// only for query statement
			return NormalizationRule.HasColumnsAndTable(aStatement);
		}
	}

	/// <summary>
	/// Runs a chain of subquery, condition and semi-join rewriters over a query statement in one
	/// Run call.
	/// </summary>
	internal sealed class TableExprQueryStage : NormalizationRule
	{

		public TableExprQueryStage(NormalizationOptions optionEnum, IDataMetadata metadata, IList<Exception> errorStack)
			: base(optionEnum, metadata, errorStack)
		{
		}

		protected internal override void ApplyRule(SqlStatement sqlStatement)
		{
			// Each constructor receives the next rewriter as its first argument: SubqueryRewriter
			// wraps ConditionWrapper, which wraps SemiJoinRewriter, whose own first argument is
			// null. Exceptions from Run are not caught in this stage.
			SubqueryRewriter exprWithQuery = new SubqueryRewriter(new ConditionWrapper(new SemiJoinRewriter(null, Errors), Errors), Errors);
			exprWithQuery.Run((SqlQueryStatement)sqlStatement, Metadata);
		}

		protected internal override bool ShouldApply(SqlStatement aStatement)
		{
			// only for query statement
			return NormalizationRule.HasColumnsAndTable(aStatement);
		}
	}

	internal sealed class CriteriaSubQueryStage : NormalizationRule
	{

		public CriteriaSubQueryStage(IDataMetadata metadata, IList<Exception> errorStack)
			: base(NormalizationOptions.CriteriaWithSubQuery, metadata, errorStack)
		{
		}

		/// <summary>
		/// The option value is passed to CriteriaSubQueryRewriter explicitly, with null as its
		/// second argument.
		/// </summary>
		protected internal override void ApplyRule(SqlStatement sqlStatement)
		{
			CriteriaSubQueryRewriter criteriaWithSubQuery = new CriteriaSubQueryRewriter(NormalizationOptions.CriteriaWithSubQuery, null, Errors);
			criteriaWithSubQuery.Run((SqlQueryStatement)sqlStatement, Metadata);
		}

		protected internal override bool ShouldApply(SqlStatement aStatement)
		{
			// only for query statement
			return NormalizationRule.HasColumnsAndTable(aStatement);
		}
	}

	internal sealed class CriteriaNotStage : NormalizationRule
	{

		public CriteriaNotStage(IDataMetadata metadata, IList<Exception> errorStack)
			: base(NormalizationOptions.CriteriaWithNot, metadata, errorStack)
		{
		}

		/// <summary>
		/// Wraps the statement in a new SqlParser and lets CriteriaNotRewriter.Modify change it.
		/// Any exception from the rewriter is added to Errors rather than thrown. Only the rewriter
		/// calls are inside the try, so an exception from the SqlParser constructor leaves this
		/// method.
		/// </summary>
		protected internal override void ApplyRule(SqlStatement sqlStatement)
		{

			SqlParser parser = new SqlParser(sqlStatement);
			try
			{
				CriteriaNotRewriter without = new CriteriaNotRewriter();
				without.Modify(parser);
			}
			catch (Exception error)
			{
				Errors.Add(error);
			}
		}

		protected internal override bool ShouldApply(SqlStatement sqlStatement)
		{
			// only for query statement
			return NormalizationRule.HasColumnsAndTable(sqlStatement);
		}
	}

	internal sealed class CaseNotInStage : NormalizationRule
	{

		public CaseNotInStage(IDataMetadata metadata, IList<Exception> errorStack)
			: base(NormalizationOptions.ReplaceCaseWithNotIn, metadata, errorStack)
		{
		}

		/// <summary>
		/// Same parse-and-modify pattern as CriteriaNotStage, using CaseConditionRewriter; only the
		/// rewriter calls are inside the try.
		/// </summary>
		protected internal override void ApplyRule(SqlStatement sqlStatement)
		{

			SqlParser parser = new SqlParser(sqlStatement);

			try
			{
				CaseConditionRewriter caseWithNotInConverter = new CaseConditionRewriter();
				caseWithNotInConverter.Modify(parser);
			}
			catch (Exception error)
			{
				Errors.Add(error);
			}
		}

		protected internal override bool ShouldApply(SqlStatement sqlStatement)
		{
			// only for query statement
			return NormalizationRule.HasColumnsAndTable(sqlStatement);
		}
	}

	internal sealed class CriteriaStage : NormalizationRule
	{

		public CriteriaStage(IDataMetadata metadata, IList<Exception> errorStack)
			: base(NormalizationOptions.Criteria, metadata, errorStack)
		{
		}

		/// <summary>
		/// Same parse-and-modify pattern as CriteriaNotStage, using CriteriaRewriter; the parser is
		/// built outside the try.
		/// </summary>
		protected internal override void ApplyRule(SqlStatement sqlStatement)
		{

			SqlParser parser = new SqlParser(sqlStatement);
			try
			{
				CriteriaRewriter simpleConditionLogicalReplacer = new CriteriaRewriter();
				simpleConditionLogicalReplacer.Modify(parser);
			}
			catch (Exception e)
			{
				Errors.Add(e);
			}
		}

		protected internal override bool ShouldApply(SqlStatement sqlStatement)
		{
			// only for query statement
			return NormalizationRule.HasColumnsAndTable(sqlStatement);
		}
	}

	internal sealed class TableAliasResolveStage : NormalizationRule
	{

		public TableAliasResolveStage(IDataMetadata metadata, IList<Exception> errorStack)
			: base(NormalizationOptions.ResolveTableAlias, metadata, errorStack)
		{
		}

		/// <summary>
		/// Uses SubqueryRewriter with a null first argument, the same class that
		/// TableExprQueryStage uses as the outer link of its chain.
		/// </summary>
		protected internal override void ApplyRule(SqlStatement sqlStatement)
		{
			new SubqueryRewriter(null, Errors).Run((SqlQueryStatement)sqlStatement, Metadata);
		}

		protected internal override bool ShouldApply(SqlStatement aStatement)
		{
			return NormalizationRule.HasColumnsAndTable(aStatement);
		}
	}

	/// <summary>
	/// Renames select-list aliases that collide within the same table scope by appending a count.
	/// It needs no metadata and no external rewriter.
	/// </summary>
	internal sealed class UniqueAliasFixStage : NormalizationRule
	{

		public UniqueAliasFixStage(IDataMetadata metadata, IList<Exception> errorStack)
			: base(NormalizationOptions.FixUniqueAlias, metadata, errorStack)
		{
		}

		/// <summary>
		/// The value FixUniqueAliases returns is discarded because the renamed columns are written
		/// back onto the statement object itself.
		/// </summary>
		protected internal override void ApplyRule(SqlStatement sqlStatement)
		{
			try
			{
				FixUniqueAliases((SqlQueryStatement)sqlStatement);
			}
			catch (Exception error)
			{
				Errors.Add(error);
			}
		}

		protected internal override bool ShouldApply(SqlStatement sqlStatement)
		{
			// only for query statement
			return NormalizationRule.HasColumnsAndTable(sqlStatement);
		}

		/// <summary>
		/// Only SqlSelectStatement is rewritten; any other SqlQueryStatement is returned unchanged.
		/// Columns are read, renamed inside the collection and set back with SetColumns. The
		/// statement's main table from GetTable is passed as the scope for columns that carry no
		/// table of their own.
		/// </summary>
		private static SqlQueryStatement FixUniqueAliases(SqlQueryStatement statement)
		{
			if (statement is SqlSelectStatement)
			{
				SqlSelectStatement selectQuery = (SqlSelectStatement)statement;
				SqlCollection<SqlColumn> columns = selectQuery.GetColumns();
				RenameDuplicateAliases(columns, selectQuery.GetTable());

				selectQuery.SetColumns(columns);
				return selectQuery;
			}
			else
			{
				return statement;
			}
		}

		/// <summary>
		/// For each non-wildcard general column or formula column that has an alias, counts the
		/// other columns whose alias matches under StringSlicer.o and whose table scope also
		/// matches. It then appends that count to the alias. A null collection is left alone.
		/// </summary>
		private static void RenameDuplicateAliases(SqlCollection<SqlColumn> columns, SqlTable currentTable)
		{
			if (columns == null)
			{
				return;
			}
			// Because the loop runs backward, later columns are renamed first, and earlier columns
			// are then compared against those new aliases rather than the originals.
			for (int i = columns.Size() - 1; i >= 0; i--)
			{
				SqlColumn column = columns.Get(i);
				// Wildcard columns and any other column kinds keep their alias untouched.
				if ((column is SqlGeneralColumn && !(column is SqlWildcardColumn)) || column is SqlFormulaColumn)
				{
					string alias = column.GetAlias();
					int countNumber = 0;
					if (alias != null)
					{
						for (int j = 0; j < columns.Size(); j++)
						{
							SqlColumn compColumn = columns.Get(j);
							// A column never counts itself, and columns without an alias never
							// count.
							if (j != i && compColumn.GetAlias() != null)
							{
								bool and_condition = false;
								if (StringSlicer.o(alias, compColumn.GetAlias()))
								{
									// Table scope: when both columns have a table, their table
									// aliases are compared. When only one has a table, that
									// table's alias is compared with the statement's main table.
									// When neither has a table, they are taken to share a scope
									// and the match counts.
									if (compColumn.GetTable() != null && column.GetTable() != null)
									{
										string compTableName = compColumn.GetTable().GetAlias();
										string localTableName = column.GetTable().GetAlias();
										if (StringSlicer.o(compTableName, localTableName))
										{
											and_condition = true;
										}
									}
									else if (compColumn.GetTable() != null)
									{
										string compTableName = compColumn.GetTable().GetAlias();
										string currentTableName = currentTable.GetAlias();
										if (StringSlicer.o(compTableName, currentTableName))
										{
											and_condition = true;
										}
									}
									else if (column.GetTable() != null)
									{
										string localTableName = column.GetTable().GetAlias();
										string currentTableName = currentTable.GetAlias();
										if (StringSlicer.o(localTableName, currentTableName))
										{
											and_condition = true;
										}
									}
									else
									{
										and_condition = true;
									}
								}
								if (and_condition)
								{
									countNumber++;
								}
							}
						}
					}
					if (countNumber > 0)
					{
						// The suffix is the match count itself, so an alias total with one match
						// becomes total1 and with two matches becomes total2.
						string alt_alias = alias + countNumber;
						if (column is SqlGeneralColumn)
						{
							// A new column object replaces the old one. The general column keeps
							// its table, name and value expression. The formula column keeps its
							// name, parameters and OVER clause and is built without a table
							// argument.
							column = new SqlGeneralColumn(column.GetTable(), column.GetColumnName(), alt_alias, column.GetValueExpr());
						}
						else if (column is SqlFormulaColumn)
						{
							column = new SqlFormulaColumn(column.GetColumnName(), alt_alias, ((SqlFormulaColumn)column).GetParameters(),
									((SqlFormulaColumn)column).GetOverClause());
						}
						// Written back at the same index, so columns at lower indexes, handled
						// later in the loop, compare against the renamed alias.
						columns.Set(i, column);
					}
				}
			}
		}
	}

	/// <summary>
	/// Runs UniqueAliasRewriter over query statements; exceptions from Run are not caught in this
	/// class.
	/// </summary>
	internal sealed class UniqueAliasStage : NormalizationRule
	{

		public UniqueAliasStage(IDataMetadata metadata, IList<Exception> errorStack)
			: base(NormalizationOptions.UniqueAlias, metadata, errorStack)
		{
		}

		protected internal override void ApplyRule(SqlStatement sqlStatement)
		{
			UniqueAliasRewriter uniqueAlias = new UniqueAliasRewriter(null, Errors);
			uniqueAlias.Run((SqlQueryStatement)sqlStatement, Metadata);
		}

		protected internal override bool ShouldApply(SqlStatement aStatement)
		{
			// only for query statement
			return NormalizationRule.HasColumnsAndTable(aStatement);
		}
	}

	internal sealed class CriteriaInJoinStage : NormalizationRule
	{

		public CriteriaInJoinStage(IDataMetadata metadata, IList<Exception> errorStack)
			: base(NormalizationOptions.CriteriaInJoin, metadata, errorStack)
		{
		}

		/// <summary>
		/// Exceptions from CriteriaInJoinRewriter.Run are not caught here; the cast requires a
		/// SqlQueryStatement.
		/// </summary>
		protected internal override void ApplyRule(SqlStatement sqlStatement)
		{
			CriteriaInJoinRewriter criteriaInJoinProcessor = new CriteriaInJoinRewriter(null, Errors);
			criteriaInJoinProcessor.Run((SqlQueryStatement)sqlStatement, Metadata);
		}

		protected internal override bool ShouldApply(SqlStatement aStatement)
		{
			// only for query statement
			return NormalizationRule.HasColumnsAndTable(aStatement);
		}
	}

	internal sealed class OperationExpressionStage : NormalizationRule
	{
		public OperationExpressionStage(IDataMetadata metadata, IList<Exception> errorStack)
			: base(NormalizationOptions.OperationExpression, metadata, errorStack)
		{
		}

		/// <summary>
		/// Works through a new SqlParser rather than a cast, so it can accept the update statements
		/// that ShouldApply lets through. Errors from both the parser and the rewriter are caught,
		/// because both calls are inside the try.
		/// </summary>
		protected internal override void ApplyRule(SqlStatement sqlStatement)
		{
			try
			{
				new OperationExpressionRewriter().Modify(new SqlParser(sqlStatement));
			}
			catch (Exception error)
			{
				Errors.Add(error);
			}
		}

		/// <summary>
		/// Unlike most stages, this accepts SqlUpdateStatement as well as queries and does not
		/// require columns or a table.
		/// </summary>
		protected internal override bool ShouldApply(SqlStatement aStatement)
		{
			return aStatement is SqlQueryStatement || aStatement is SqlUpdateStatement;
		}
	}

	internal sealed class NestedQueryTableNameStage : NormalizationRule
	{

		public NestedQueryTableNameStage(IDataMetadata metadata, IList<Exception> errorStack)
			: base(NormalizationOptions.AppendNestedQueryTableName, metadata, errorStack)
		{
		}

		protected internal override void ApplyRule(SqlStatement sqlStatement)
		{
			ColumnQualifierRewriter namingHandler = new ColumnQualifierRewriter(null, Errors);
			// Run receives the statement without a cast, unlike most Run-based stages.
			namingHandler.Run(sqlStatement, Metadata);
		}

		/// <summary>
		/// Skips a plain select that reads one source table, where the main table reports
		/// IsSourceTable and GetTables holds exactly one entry. Every other statement that passes
		/// HasColumnsAndTable gets the rewriter. The cast below treats a true HasColumnsAndTable
		/// result as meaning a SqlQueryStatement.
		/// </summary>
		protected internal override bool ShouldApply(SqlStatement aStatement)
		{
			if (!NormalizationRule.HasColumnsAndTable(aStatement))
			{
				return false;
			}
			SqlQueryStatement query = (SqlQueryStatement)aStatement;
			if (query is SqlSelectStatement && query.GetTable().IsSourceTable() && ((SqlSelectStatement)query).GetTables().Size() == 1)
			{
				return false;
			}
			return true;
		}
	}

	internal sealed class RightJoinStage : NormalizationRule
	{

		public RightJoinStage(IDataMetadata metadata, IList<Exception> errorStack)
			: base(NormalizationOptions.RightJoin, metadata, errorStack)
		{
		}

		protected internal override void ApplyRule(SqlStatement sqlStatement)
		{
			RightJoinExpander rightJoinProcessor = new RightJoinExpander(null, Errors);
			// Exceptions from RightJoinExpander.Run are not caught here.
			rightJoinProcessor.Run((SqlQueryStatement)sqlStatement, Metadata);
		}

		protected internal override bool ShouldApply(SqlStatement aStatement)
		{
			// only for query statement
			return NormalizationRule.HasColumnsAndTable(aStatement);
		}
	}

	internal sealed class MinimizeCriteriaStage : NormalizationRule
	{

		public MinimizeCriteriaStage(IDataMetadata metadata, IList<Exception> errorStack)
			: base(NormalizationOptions.MinimizeCriteria, metadata, errorStack)
		{
		}

		/// <summary>
		/// Chooses between two paths itself. Statements with columns and a table go through
		/// CriteriaMinimizer on a new parser, with errors caught. Data-modification statements go
		/// through CriteriaMinimizeQueryStage.Run, whose exceptions are not caught here. A
		/// statement that fits neither case is left unchanged.
		/// </summary>
		protected internal override void ApplyRule(SqlStatement sqlStatement)
		{
			if (NormalizationRule.HasColumnsAndTable(sqlStatement))
			{
				try
				{
					new CriteriaMinimizer().Modify(new SqlParser(sqlStatement));
				}
				catch (Exception error)
				{
					Errors.Add(error);
				}
			}
			else if (NormalizationRule.IsDataModification(sqlStatement))
			{
				CriteriaMinimizeQueryStage minimizeUpdate = new CriteriaMinimizeQueryStage(null, Errors);
				minimizeUpdate.Run(sqlStatement, Metadata);
			}
		}

		protected internal override bool ShouldApply(SqlStatement aStatement)
		{
			// Accepts exactly the two cases that ApplyRule handles, so the two methods must be
			// changed together.
			return NormalizationRule.HasColumnsAndTable(aStatement) || NormalizationRule.IsDataModification(aStatement);
		}
	}

	internal sealed class ConstantColumnStage : NormalizationRule
	{
		public ConstantColumnStage(IDataMetadata metadata, IList<Exception> errorStack)
			: base(NormalizationOptions.ConstantColumn, metadata, errorStack)
		{
		}

		protected internal override void ApplyRule(SqlStatement sqlStatement)
		{
			ConstantColumnRewriter constantColumn = new ConstantColumnRewriter(null, Errors);
			// Exceptions from ConstantColumnRewriter.Run are not caught here.
			constantColumn.Run((SqlQueryStatement)sqlStatement, Metadata);
		}

		protected internal override bool ShouldApply(SqlStatement aStatement)
		{
			// only for query statement
			return NormalizationRule.HasColumnsAndTable(aStatement);
		}
	}

	internal sealed class EmptyGroupByStage : NormalizationRule
	{
		public EmptyGroupByStage(IDataMetadata metadata, IList<Exception> errorStack)
			: base(NormalizationOptions.EmptyGroupBy, metadata, errorStack)
		{
		}

		protected internal override void ApplyRule(SqlStatement sqlStatement)
		{
			var visitor = new EmptyGroupByRewriter(null, Errors);
			// Run receives the statement uncast, although ShouldApply has already cast it to check
			// the GROUP BY.
			visitor.Run(sqlStatement, Metadata);
		}

		/// <summary>
		/// Runs only when the GROUP BY list has exactly one entry, so a missing GROUP BY or one
		/// with zero or several entries is skipped. The &amp;&amp; order makes HasColumnsAndTable
		/// run before the casts and GetGroupBy calls.
		/// </summary>
		protected internal override bool ShouldApply(SqlStatement aStatement)
		{
			// only for query statement
			return NormalizationRule.HasColumnsAndTable(aStatement) && ((SqlQueryStatement)aStatement).GetGroupBy() != null
				&& ((SqlQueryStatement)aStatement).GetGroupBy().Size() == 1;
		}
	}

	internal sealed class FormulaAliasStage : NormalizationRule
	{

		public FormulaAliasStage(IDataMetadata metadata, IList<Exception> errorStack)
			: base(NormalizationOptions.FormulaAlias, metadata, errorStack)
		{
		}

		protected internal override void ApplyRule(SqlStatement sqlStatement)
		{
			try
			{
				// Parser construction and Modify are both inside the try, so either failure is
				// recorded in Errors.
				new FormulaAliasRewriter().Modify(new SqlParser(sqlStatement));
			}
			catch (Exception error)
			{
				Errors.Add(error);
			}
		}

		protected internal override bool ShouldApply(SqlStatement sqlStatement)
		{
			// only for query statement
			if (!(sqlStatement is SqlQueryStatement))
			{
				return false;
			}
			// Requires at least one column but no table, unlike the HasColumnsAndTable stages. A
			// query statement with an empty column list is skipped.
			return sqlStatement.GetColumns().Size() > 0;
		}
	}

	internal sealed class NestedJoinStage : NormalizationRule
	{
		public NestedJoinStage(IDataMetadata metadata, IList<Exception> errorStack)
			: base(NormalizationOptions.NestedJoin, metadata, errorStack)
		{
		}

		protected internal override void ApplyRule(SqlStatement sqlStatement)
		{
			NestedJoinRewriter nestedJoinProcessor = new NestedJoinRewriter(null, Errors);
			// Exceptions from NestedJoinRewriter.Run are not caught here.
			nestedJoinProcessor.Run((SqlQueryStatement)sqlStatement, Metadata);
		}

		protected internal override bool ShouldApply(SqlStatement aStatement)
		{
			// only for query statement
			return NormalizationRule.HasColumnsAndTable(aStatement);
		}
	}

	internal sealed class DistinctStage : NormalizationRule
	{
		public DistinctStage(IDataMetadata metadata, IList<Exception> errorStack)
			: base(NormalizationOptions.Distinct, metadata, errorStack)
		{
		}

		/// <summary>
		/// Chain: ConditionWrapper, built with true as its third argument, wraps DistinctRewriter,
		/// which wraps DistinctSourceStage with a null first argument. The cast requires a
		/// SqlQueryStatement even though ShouldApply does not check the statement type.
		/// </summary>
		protected internal override void ApplyRule(SqlStatement sqlStatement)
		{

			ConditionWrapper distinct = new ConditionWrapper(new DistinctRewriter(new DistinctSourceStage(null, Errors), Errors),
					Errors, true);
			distinct.Run((SqlQueryStatement)sqlStatement, Metadata);
		}

		/// <summary>
		/// Visits the whole statement with SubqueryFeatureVisitor and applies only if HasDistinct
		/// reports true. If the visit throws, the error is recorded and HasDistinct is still read
		/// from the visitor as far as it got.
		/// </summary>
		protected internal override bool ShouldApply(SqlStatement sqlStatement)
		{
			SubqueryFeatureVisitor queryChecker = new SubqueryFeatureVisitor();
			try
			{
				sqlStatement.Accept(queryChecker);
			}
			catch (Exception error)
			{
				Errors.Add(error);
			}
			return queryChecker.HasDistinct();
		}
	}

	internal sealed class CountDistinctStage : NormalizationRule
	{

		public CountDistinctStage(IDataMetadata metadata, IList<Exception> errorStack)
			: base(NormalizationOptions.Count_Distinct, metadata, errorStack)
		{
		}

		protected internal override void ApplyRule(SqlStatement sqlStatement)
		{
			CountDistinctRewriter countDistinct = new CountDistinctRewriter(null, Errors);
			// Exceptions from CountDistinctRewriter.Run are not caught here.
			countDistinct.Run((SqlQueryStatement)sqlStatement, Metadata);
		}

		protected internal override bool ShouldApply(SqlStatement aStatement)
		{
			// only for query statement
			return NormalizationRule.HasColumnsAndTable(aStatement);
		}
	}

	/// <summary>
	/// Rewrites WHERE and HAVING conditions with ConditionSimplifier, including inside each branch
	/// of a union.
	/// </summary>
	internal sealed class PredictTrueStage : NormalizationRule
	{
		public PredictTrueStage(IDataMetadata metadata, IList<Exception> errorStack)
			: base(NormalizationOptions.PredictTrue, metadata, errorStack)
		{
		}

		/// <summary>
		/// Any exception from SimplifyConditions is added to Errors, including an
		/// InvalidCastException from a query type that is neither a union nor a select.
		/// </summary>
		protected internal override void ApplyRule(SqlStatement sqlStatement)
		{
			try
			{
				SimplifyConditions((SqlQueryStatement)sqlStatement);
			}
			catch (Exception error)
			{
				Errors.Add(error);
			}
		}

		protected internal override bool ShouldApply(SqlStatement aStatement)
		{
			return NormalizationRule.HasColumnsAndTable(aStatement);
		}

		/// <summary>
		/// Recurses into both sides of a SqlSelectUnionStatement and returns the union itself, so
		/// nested unions are handled branch by branch. Any other statement is cast to
		/// SqlSelectStatement. One ConditionSimplifier instance serves both clauses: the criteria
		/// first, then the HAVING clause. Each result is cast back to SqlConditionNode and set on
		/// the query, and a null clause is skipped.
		/// </summary>
		private static SqlQueryStatement SimplifyConditions(SqlQueryStatement statement)
		{
			if (statement is SqlSelectUnionStatement)
			{
				SimplifyConditions(((SqlSelectUnionStatement)statement).GetLeft());
				SimplifyConditions(((SqlSelectUnionStatement)statement).GetRight());
				return statement;
			}
			SqlSelectStatement query = (SqlSelectStatement)statement;
			ConditionSimplifier visitor = new ConditionSimplifier();
			SqlConditionNode criteria = query.GetCriteria();
			if (criteria != null)
			{
				visitor.k(criteria);
				query.SetCriteria((SqlConditionNode)visitor.o());
			}
			SqlConditionNode predict = query.GetHavingClause();
			if (predict != null)
			{
				visitor.k(predict);
				query.SetHavingClause((SqlConditionNode)visitor.o());
			}
			return query;
		}
	}
}
