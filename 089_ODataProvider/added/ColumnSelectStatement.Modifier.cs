namespace ODataProvider {
   sealed partial class ColumnSelectStatement {
      /// <summary>
      /// Which clause the select's columns are kept for: the plain copy
      /// (Where), the columns of a HAVING, a PIVOT source, or none given (Default).
      /// </summary>
      public enum SelectModifier { Default, Where, Having, PIVOT }
   }
}
