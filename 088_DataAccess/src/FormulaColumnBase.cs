/*
 * Base for formula columns. It owns a lazily created list of child argument links. Bind stores the
 * query context and asks the subclass for the ColumnInfo, which CreateColumnInfo then returns.
 * CreateValue and Evaluate2 forward to two abstract evaluation hooks.
 */
using EvdeFen.Sql;

namespace DataAccess {
	internal abstract class FormulaColumnBase : ExpressionColumnBase {
		 internal FormulaColumnBase(SqlFormulaColumn column, string name, ColumnProvider provider) : base(name, provider) {
			 SetValue(column);
		 }

		 protected IQueryContext GetSource() {
			 return context;
		 }

		 /// <summary>
		 /// Before Bind the info is null, so metadata falls back to CreateMetaInfo.
		 /// </summary>
		 protected override ColumnInfo CreateColumnInfo(int index, int mode) {
			 if (columnInfo == null) {
				 return CreateMetaInfo(index);
			 }
			 return columnInfo;
		 }

		 /// <summary>
		 /// A null oldLink appends newLink. Otherwise only the first reference-equal link is
		 /// replaced, and nothing changes if it is not found.
		 /// </summary>
		 public override void ReplaceArgument(ColumnLink oldLink, ColumnLink newLink) {
			 ItemList2<ColumnLink> links = GetChildren();
			 if (oldLink == null) {
				 links.Add(newLink);
				 return;
			 }
			 for (int index = 0; index < links.tG(); index++) {
				 if (links.yG(index) == oldLink) {
					 links.n(index, newLink);
					 return;
				 }
			 }
		 }

		 public override ItemList2<ColumnLink> GetChildren() {
			 if (childLinks == null) {
				 childLinks = new ItemList2<ColumnLink>();
			 }
			 return childLinks;
		 }

		 /// <summary>
		 /// True only when every child reports arguments; with no children it is true.
		 /// </summary>
		 public override bool HasArguments() {
			 using (ItemEnumerator<ColumnLink> enumerator = (GetChildren()).i()) {
				 while (enumerator.MoveNext()) {
					 if (!(enumerator.Current).HasArguments()) {
						 return false;
					 }
				 }
			 }
			 return true;
		 }

		 /// <summary>
		 /// The context is stored first so subclasses can reach it through GetSource while building
		 /// the info.
		 /// </summary>
		 public override void Bind(IQueryContext queryContext) {
			 context = queryContext;
			 columnInfo = BuildColumnInfo(queryContext);
		 }

		 protected abstract ColumnInfo BuildColumnInfo(IQueryContext queryContext);

		 protected override IRowItem CreateValue(IRowList rows) {
			 return ComputeValue2(rows);
		 }

		 protected abstract IRowItem ComputeValue2(IRowList rows);

		 public override IRowItem Evaluate2(IRowList rows) {
			 return ComputeNodeValue(rows);
		 }

		 protected abstract IRowItem ComputeNodeValue(IRowList rows);

		 private ItemList2<ColumnLink> childLinks;
		 private ColumnInfo columnInfo;
		 private IQueryContext context;
	}
}
