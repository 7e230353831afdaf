/*
 * Evaluates an IFormula over its child argument columns. The constructor picks the alias, wraps
 * the evaluation context, and adds a NULL placeholder child when the formula column has no
 * parameters. BuildColumnInfo binds the children and resolves the result type through a scoped
 * context that looks up argument metadata among those children. It then caches the type code that
 * both evaluation paths attach to their results. The evaluation paths collect child values in
 * order, skip the placeholder, and call the formula's function. The nested context classes forward
 * to the wrapped context.
 */
using EvdeFen.Sql;

namespace DataAccess {
	internal sealed class FormulaEvaluatingColumn : FormulaColumnBase {
		 public FormulaEvaluatingColumn(SqlFormulaColumn column, IFormula formula, string name, ColumnProvider provider, FormulaEvaluationContext context) : base(column, name, provider) {
			 alias = column.GetAlias();
			 // An empty alias falls back to the column name.
			 if (SqlNames.IsNullOrEmpty(alias)) {
				 alias = name;
			 }
			 evaluationContext = context;
			 functionContext = new DelegatingFunctionContext(context);
			 this.formula = formula;
			 // The placeholder gives the column a child while contributing no argument, so the
			 // function still receives an empty array.
			 if (column.GetParameters().Size() == 0) {
				 ReplaceArgument(null, new NullSourceColumn(provider));
			 }
		 }

		 /// <summary>
		 /// Children are bound before the type lookup so the scoped context can find their
		 /// metadata. The resolved type is also handed to the function context before any
		 /// evaluation.
		 /// </summary>
		 protected override ColumnInfo BuildColumnInfo(IQueryContext queryContext) {
			 using (ItemEnumerator<ColumnLink> enumerator = (GetChildren()).i()) {
				 while (enumerator.MoveNext()) {
					 (enumerator.Current).Bind(queryContext);
				 }
			 }
			 ScopedEvaluationContext scoped = new ScopedEvaluationContext(evaluationContext, GetChildren());
			 ResultDataType resultType = formula.GetResultDataType(scoped);
			 functionContext.SetFunctionResultDataType(resultType);
			 ColumnInfo info = new MetaInfo(-1, "", "", "", "", GetFunctionName(), alias, resultType.DataType, 0, resultType.ColumnSize, resultType.Precision, resultType.Scale, false, false, false, true, true, false, false, null, null, null);
			 dataType = info.GetDataType();
			 return info;
		 }

		 /// <summary>
		 /// Only a column without a parent takes a slot; nested ones keep int.MaxValue.
		 /// </summary>
		 public override void SetRowSlot(int slot) {
			 if (GetParent() == null) {
				 rowSlot = slot;
			 }
		 }

		 public override int GetRowSlot() {
			 return rowSlot;
		 }

		 /// <summary>
		 /// Reads each argument through the ColumnProvider value path, unlike ComputeNodeValue,
		 /// which uses Evaluate2 and passes null for a missing item.
		 /// </summary>
		 protected override IRowItem ComputeValue2(IRowList rows) {
			 ItemList2<object> arguments = new ItemList2<object>();
			 using (ItemEnumerator<ColumnLink> enumerator = (GetChildren()).i()) {
				 while (enumerator.MoveNext()) {
					 ColumnLink link = enumerator.Current;
					 if (!(link is NullSourceColumn)) {
						 object value = ((ColumnProvider) link).GetValue(rows).GetValue();
						 arguments.Add(value);
					 }
				 }
			 }
			 // GetSource returns the context stored by Bind, so this must run after Bind.
			 return new TypedValue(formula.GetFunction(evaluationContext).Evaluate(functionContext, arguments.T(typeof(object))), dataType, GetSource().IsCorrelated());
		 }

		 protected override IRowItem ComputeNodeValue(IRowList rows) {
			 ItemList2<object> arguments = new ItemList2<object>();
			 using (ItemEnumerator<ColumnLink> enumerator = (GetChildren()).i()) {
				 while (enumerator.MoveNext()) {
					 ColumnLink link = enumerator.Current;
					 if (!(link is NullSourceColumn)) {
						 IRowItem item = link.Evaluate2(rows);
						 if (item != null) {
							 object value = item.GetValue();
							 arguments.Add(value);
						 } else {
							 arguments.Add(null);
						 }
					 }
				 }
			 }
			 return new TypedValue(formula.GetFunction(evaluationContext).Evaluate(functionContext, arguments.T(typeof(object))), dataType, GetSource().IsCorrelated());
		 }

		 /// <summary>
		 /// Stands for a SQL NULL literal. Resolving does nothing, both loads return
		 /// ConstantOperand.Null, and copies keep the same source.
		 /// </summary>
		 private sealed class NullSourceColumn : AliasedColumn {
			 public NullSourceColumn(ColumnProvider provider) : base(new SqlValueExpression(SqlValueType.NULL, (string) null), provider, (string) null) {}

			 public override void Resolve(IQueryContext queryContext) {}

			 public override IRowItem LoadValue(IRowList rows) {
				 return ConstantOperand.Null;
			 }

			 public override IRowItem FindValue(IRowList rows) {
				 return ConstantOperand.Null;
			 }

			 protected override QueryExpressionBase CreateInstance() {
				 return new NullSourceColumn(GetSource());
			 }
		 }

		 /// <summary>
		 /// Forwards connection, comparer and converters to the wrapped formula context.
		 /// </summary>
		 internal sealed class DelegatingFunctionContext : FunctionEvaluationContext {
			 private FormulaEvaluationContext inner;

			 public DelegatingFunctionContext(FormulaEvaluationContext context) {
				 inner = context;
			 }

			 public override IDataConnection GetConnection() {
				 return inner.GetConnection();
			 }

			 public override IValueComparer GetComparer() {
				 return inner.GetComparer();
			 }

			 public override IValueConverter GetConverter() {
				 return inner.GetConverter();
			 }

			 public override IValueConverter GetClientConverter() {
				 return inner.GetClientConverter();
			 }
		 }

		 /// <summary>
		 /// Forwards everything to the wrapped context except column metadata, which it first looks
		 /// for among the formula's children.
		 /// </summary>
		 private sealed class ScopedEvaluationContext : FormulaEvaluationContext {
			 private FormulaEvaluationContext inner;
			 private ItemList2<ColumnLink> children;

			 public ScopedEvaluationContext(FormulaEvaluationContext context, ItemList2<ColumnLink> children) : base() {
				 inner = context;
				 this.children = children;
			 }

			 public override IDataConnection GetConnection() {
				 return inner.GetConnection();
			 }

			 public override IValueConverter GetConverter() {
				 return inner.GetConverter();
			 }

			 public override IValueConverter GetClientConverter() {
				 return inner.GetClientConverter();
			 }

			 public override IValueComparer GetComparer() {
				 return inner.GetComparer();
			 }

			 public override ColumnInfo GetMetadata(SqlColumn column) {
				 // The table alias is null when the column names no table.
				 ColumnInfo info = FindColumnInfo(children, column.GetAlias(), (column.GetTable() == null) ? null : column.GetTable().GetAlias());
				 if (info != null) {
					 return info;
				 }
				 return inner.GetMetadata(column);
			 }

			 public override IFunction GetFunction(SqlFormulaColumn column) {
				 return inner.GetFunction(column);
			 }

			 public override bool GetAcceptSourceDateTimeString() {
				 return inner.GetAcceptSourceDateTimeString();
			 }

			 public override SqlFunctions.TypedHashtable<string, object> GetPreEvaluateValues() {
				 return inner.GetPreEvaluateValues();
			 }

			 /// <summary>
			 /// Searches depth-first. A provider with a non-null child list is only searched
			 /// through its children and is never matched itself. A leaf matches when it is a
			 /// ColumnSource without arguments whose column alias matches and whose table alias
			 /// matches or is not given. For example, an unqualified "price" matches any such
			 /// source named price.
			 /// </summary>
			 private ColumnInfo FindColumnInfo(ItemList2<ColumnLink> links, string columnAlias, string tableAlias) {
				 using (ItemEnumerator<ColumnLink> enumerator = links.i()) {
					 while (enumerator.MoveNext()) {
						 foreach (ColumnProvider provider in (enumerator.Current).GetOperands()) {
							 ItemList2<ColumnLink> nested = provider.GetChildren();
							 if (nested != null) {
								 ColumnInfo found = FindColumnInfo(nested, columnAlias, tableAlias);
								 if (found == null) {
									 continue;
								 }
								 return found;
							 }
							 if (provider is ColumnSource && !provider.HasArguments() && SqlNames.NamesEqual(provider.GetColumnAlias(), columnAlias) && (SqlNames.IsNullOrEmpty(tableAlias) || SqlNames.NamesEqual(provider.GetTableAlias(), tableAlias))) {
								 return provider.GetColumnInfo(-1, 0);
							 }
						 }
					 }
				 }
				 return null;
			 }
		 }

		 private int rowSlot = int.MaxValue;
		 /// <summary>
		 /// Stays -99 until BuildColumnInfo stores the resolved type.
		 /// </summary>
		 private int dataType = -99;
		 private IFormula formula;
		 private string alias;
		 private FormulaEvaluationContext evaluationContext;
		 private FunctionEvaluationContext functionContext;
	}
}
