namespace ODataProvider {
    internal static class FilterVisitorNames {
        // zz(context): IFilterVisitor's one notice, VisitExpression (JsonStream tells its item sink the same at the same
        // point, an item ready, under that name).
        public static void zz(this IFilterVisitor sink, IStreamContext context) { sink.VisitExpression(context); }
    }
}
