/*
 * A row-value term with no parent, built from a name and a query context.
 */
using System.Collections.Generic;
using System.Collections;
using EvdeFen.Sql;
namespace ODataProvider {
	internal sealed class RowValueLiteral : RowValueTerm,IRowFlag,IRowCollection,IList<IRowValue>,IRowValue {

		public RowValueLiteral(string n,IQueryContext exrc) : base(n,null,exrc ) { }
	}

}
