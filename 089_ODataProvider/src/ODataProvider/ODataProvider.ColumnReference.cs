/*
 * A column node built from a parsed SqlColumn that writes itself into SQL text as bracketed names.
 * The public constructor takes the value expression, column name and alias from the column. It
 * sets the external flag from the result of NameComparer.K on the metadata's IsPseudoColumn extra
 * info and "true".
 */
using System;
using EvdeFen.Sql;

namespace ODataProvider {
   class ColumnReference : QueryExpressionBase {
      public ColumnReference (SqlColumn column,  IRowNode p,  SqlTable x) : 
         this (column,  column.GetValueExpr (),  column.GetColumnName (),
             x,  column.GetAlias (),  null,  p) {

         // Columns without metadata or column info leave the external flag at its default of
         // false.
         SqlColumnMeta m = column.GetMetadata ();
         if (m != null) {
            ColumnInfo info = m.GetInfo ();
            if (info != null)
               SetEnabled (NameComparer.K (info.GetExtraInfo ("IsPseudoColumn"),  "true"));
         }
      }

      /// <summary>
      /// Copy constructor used by CloneNode. Besides the base fields, it carries over the index,
      /// level and external flag from the source.
      /// </summary>
      protected ColumnReference (IRowSource2 c) : this (c.GetCondition(),  c.GetExpression(),  c.GetTableName(),  c.GetTable(),
                                c.GetName2(),
                                c.GetAlias2(),
                                c.GetParent()) {

         SetIndex (c.GetIndex ());
         SetLevel (c.GetLevel ());
         SetEnabled (c.IsExternal ());
      }

      protected ColumnReference (SqlExpression ce,  SqlExpression vc,  String tcname,  SqlTable stt,
                    String nname,
                    String tname,  IRowNode p) : base (ce,  vc,  tcname,  stt,
                                                nname, tname, p) {}

      public override void SetParent (IRowSource2 c) {
         // A root source leaves this node unchanged.
         if (((IRowNode)c).IsRoot ())
            return;

         if (GetSize () == c.GetSize ()) {
            ColumnResolver.Ox (GetTableName (),  GetTable ());
         }

         // Slot, column name and table are taken from the new source, so after this call the node
         // names that source's column instead of its own.
         SetSlot (c.GetSize ());
         SetName (c.GetTableName ());
         SetTable (c.GetTable ());
      }
       
      protected override QueryExpressionBase CloneNode () {
         return new ColumnReference (this);
      }

      public override String ToString () {
         return "<" + GetTableName () + ":" + GetTable () + ":" + GetAlias2 () + ">";
      }

      public override SqlStringBuilder Resolve (SqlStringBuilder bsb) {
         // If NameComparer.P returns false for the alias, the alias is written first with a dot.
         // For alias t and column Name the text is [t].[Name]; otherwise it is only [Name].
         if (!NameComparer.P (GetAlias2 ()))
            bsb = AppendBracketed (bsb,  GetAlias2 ()).OGI (".");

         return AppendBracketed (bsb,  GetTableName ());
      }

      public static SqlStringBuilder AppendBracketed (SqlStringBuilder sb,  String tcname) {
         // The name goes through BracketEscaper.S with the bracket pair before it is wrapped in [
         // and ].
         tcname = BracketEscaper.S (tcname,  "[",  "]");
         sb.OGI ("[").OGI (tcname).OGI ("]");
         return sb;
      }

      public override void Detach () {}
   }
}
