/*
 * Decides, for each part of a SQL query against an analytics table, whether the request builder
 * can handle it or it must be evaluated afterwards. EvaluateStatement creates the
 * AnalyticsRequestBuilder, loads the table's schema and table info into fields, and then hands off
 * to the base evaluator. The IsOrderSupported and IsConditionSupported overrides read those
 * fields. Conditions that cannot be pushed down are queued in postConditions with their rank, and
 * FlushDeferredCriteria records the queued entries of a rank as unsupported, together with the
 * builder's own post filters.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess {
	/* 
	 * query rewriter for google analytics queries.
	 * decides which criteria are handled by the request builder and which are deferred.
	 */
	class AnalyticsQueryRewriter : SqlQueryEvaluator2 {

		/* handle query */
		protected internal override IQueryEvaluationResult EvaluateStatement(SqlQueryStatement e) {
            // These fields are replaced for each statement and must be set before the base
            // evaluation, because the overrides below read them.
            requestBuilder = new AnalyticsRequestBuilder(e);
            statement = e;

            try
            {
                // The schema is given to the builder before ResolveColumns. The table info loaded
                // next supplies the other:newreportview flag used for date filters.
                requestBuilder.SetSchema(ProviderHelpers.GetTableColumnsByName(Connection, e.GetTableName()));
                requestBuilder.ResolveColumns();

                this.tableInfo = ProviderHelpers.GetTableInfo(Connection, statement.GetTableName(), true);
            }
            catch (ProviderException)
            {
            }

            /* do default action */
            return base.EvaluateStatement(e);
		}

        /* called once to identify the order by which is processed */
        protected internal override bool IsOrderSupported(SqlOrderSpec e)
        {
            try
            {
                // accountsummaries never accepts ORDER BY. For other tables, ORDER BY is reported
                // as unsupported whenever their table info loads; only an exception from that
                // lookup makes the method return true.
                if (StringUtil.EqualsIgnoreCase(statement.GetTableName(), "accountsummaries"))
                {
                    return false;
                }

                ProviderHelpers.GetTableInfo(Connection, statement.GetTableName(), false);
                return false;
            }
            catch (Exception)
            {
            }

            return true;
        }



        protected internal override bool IsConditionSupported(SqlExpression e)
        {
            bool handled = false;

            // handled starts false, so a NOT condition is never reported as supported; its inner
            // condition is recorded as unsupported at the Where rank instead.
            if (e is SqlConditionNot)
            {
                /* where not ((where1) AND (where2)) */
                RecordUnsupported(((SqlConditionNot)e).GetCondition(), OperationRank.Where);
            }
            else
            {

                try
                {
                    /* where */
                    handled = base.IsConditionSupported(e);

                    /* where */
                    if (e is SqlCriteria)
                    {
                        // A formula on the left side is supported only for CONTAINS. Any other
                        // formula is queued for later and reported as unsupported.
                        if (((SqlCriteria)e).GetLeft() is SqlFormulaColumn)
                        {
                            if (StringUtil.EqualsIgnoreCase(((SqlCriteria)e).GetResolvedLeftName(), "CONTAINS"))
                            {
                                return true;
                            }

                            // it is SqlFormulaColumn
                            this.postConditions.Add(new TypedValue2(e, OperationRank.Where));
                            return false;
                        }

                        ComparisonType op = ((SqlCriteria)e).GetOperator();                        
                        // The column is looked up by the resolved left-hand name in the schema set
                        // in EvaluateStatement.
                        ColumnInfo rightColumn = requestBuilder.GetSchema().GetColumn(((SqlCriteria)e).GetResolvedLeftName());

                        // rewrite date filter in new report, check report view

                        if (StringUtil.EqualsIgnoreCase(rightColumn.GetColumnName(), "Date") && StringUtil.ToBoolean(this.tableInfo.GetExtraInfo("other:newreportview"), false))
                        {
                            // On tables flagged other:newreportview (the report tables
                            // ReportingTableRegistrar lists with true), a Date column with =, >=,
                            // >, < or <= is pushed down. Other operators fall through to the
                            // checks below.
                            if (op == ComparisonType.EQUAL ||
                                op == ComparisonType.BIGGER_EQUAL ||
                                op == ComparisonType.BIGGER ||
                                op == ComparisonType.SMALLER ||
                                op == ComparisonType.SMALLER_EQUAL)
                            {
                                return true;
                            }
                        }

                        // Internal or pseudo columns are never sent to AppendSimpleCriteria. Only
                        // the cases below are accepted; anything else returns the base evaluator's
                        // result.
                        if (StringUtil.ToBoolean(rightColumn.GetExtraInfo(ProfileResolverBase.InternalColumnKey), false) || requestBuilder.IsPseudoColumn(rightColumn))
                        {
                            if (((SqlCriteria)e).GetOperator() == ComparisonType.EQUAL)
                            {
                                return true;
                            }

                            // in operator for breakDown column              
                            if (StringUtil.EqualsIgnoreCase(rightColumn.GetTableName(), "Traffic") &&
                                StringUtil.EqualsIgnoreCase(rightColumn.GetColumnName(), "dimensions") &&
                                ((SqlCriteria)e).GetOperator() == ComparisonType.IN)
                            {
                                return true;
                            }

                            // A propertyid criterion on the listed report tables is accepted with
                            // any operator, while parent is accepted on the property link tables
                            // only with IN.
                            if ( ((StringUtil.EqualsIgnoreCase(rightColumn.GetTableName(), "Events") ||
                                    StringUtil.EqualsIgnoreCase(rightColumn.GetTableName(), "Acquisitions") ||
                                    StringUtil.EqualsIgnoreCase(rightColumn.GetTableName(), "Tech") ||
                                    StringUtil.EqualsIgnoreCase(rightColumn.GetTableName(), "Monetization") ||
                                    StringUtil.EqualsIgnoreCase(rightColumn.GetTableName(), "ActiveUsers") ||
                                    StringUtil.EqualsIgnoreCase(rightColumn.GetTableName(), "Demographics") ||
                                    StringUtil.EqualsIgnoreCase(rightColumn.GetTableName(), "Engagement") ||
                                    StringUtil.EqualsIgnoreCase(rightColumn.GetTableName(), "GamesReporting")) &&
                                StringUtil.EqualsIgnoreCase(rightColumn.GetColumnName(), "propertyid")) ||
                                
                                ((StringUtil.EqualsIgnoreCase(rightColumn.GetTableName(), "PropertiesFireBaseLinks") ||
                                    StringUtil.EqualsIgnoreCase(rightColumn.GetTableName(), "PropertiesGoogleAdsLinks") ||
                                    StringUtil.EqualsIgnoreCase(rightColumn.GetTableName(), "PropertiesDataStreams")) &&
                                    StringUtil.EqualsIgnoreCase(rightColumn.GetColumnName(), "parent") &&
                                    ((SqlCriteria)e).GetOperator() == ComparisonType.IN)
                                
                                )
                            {
                                // When the right side is a subquery, the condition is queued and
                                // the Where queue is flushed at once, so it is recorded as
                                // unsupported; a literal value is pushed down.
                                if (((SqlCriteria)e).GetRight() is SqlSubQueryExpression)
                                {
                                    this.postConditions.Add(new TypedValue2(e, OperationRank.Where));
                                    FlushDeferredCriteria(OperationRank.Where);
                                    return false;
                                }
                                else
                                {
                                    return true;
                                }
                            }

                            return handled;
                        }
                        else
                        {
                            // The builder renders the criterion into a scratch buffer that is
                            // thrown away, and handled is the negation of its result. When the
                            // criterion is not handled, the Where queue, including the builder's
                            // post filters, is flushed.
                            handled = !requestBuilder.AppendSimpleCriteria(e, new TextBuffer(), false, false, SqlLogicalOperator.Unknown);
                            if (!handled)
                            {
                                FlushDeferredCriteria(OperationRank.Where);
                            }
                        }
                        
                    }
                }
                catch (ProviderException)
                {
                    // Any ProviderException during these checks queues the condition and reports
                    // it as unsupported.
                    this.postConditions.Add(new TypedValue2(e, OperationRank.Where));
                    return false;
                }

            }
            
            return handled;
        }

        protected internal void FlushDeferredCriteria(OperationRank e)
        {
            // The builder's post filters are merged into the queue first; then every entry of the
            // requested rank is recorded as unsupported, in queue order.
            this.postConditions.AddAll(requestBuilder.GetPostFilters());

            using (ItemEnumerator<TypedValue2> en = this.postConditions.GetItemEnumerator())
            {
                while (en.MoveNext())
                {
                    TypedValue2 cond = en.Current;

                    if (cond.Rank == e)
                    {
                        if (cond.Value is SqlConditionInSelect)
                        {
                            // For an IN-select condition only its right side is recorded, and the
                            // stored entry is replaced by that right side.
                            cond.Value = ((SqlConditionInSelect)cond.Value).GetRight();
                        }
                        // process it in group
                        RecordUnsupported(cond.Value, e);
                    }
                }

            }

        }

        /// <summary>
        /// State for the current statement, assigned in EvaluateStatement.
        /// </summary>
        private AnalyticsRequestBuilder requestBuilder;
        private SqlQueryStatement statement;
        private TableInfo tableInfo;

        // push down queue
        private ItemList2<TypedValue2> postConditions = new ItemList2<TypedValue2>();

    }

}
