using System;

namespace EvdeFen.Sql
{
    ///<summary>
    ///FunctionArg is an interface that captures the necessary information for executing an object
    ///of Type <see cref="IFunction"></see>
    ///If the implementors of IFunctionArg with some information say "Circle", dynamically, the
    ///target datasource would provide right value for probably radius at the time of execution, and
    ///would invoke Integer Circle.getArea() static function, for example.
   ///</summary>
    public interface IFunctionArg
    {
        /// <summary>
        /// An argument is bound either dynamically to a column, whose value comes from each row, or
        /// statically to a fixed SqlValue.
        /// </summary>
        ColumnInfo GetDynamicBinding();
        SqlValue GetStaticBinding();
    }
}
