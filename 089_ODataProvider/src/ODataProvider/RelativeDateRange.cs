using EvdeFen.Sql;

namespace ODataProvider
{
    /// <summary>
    /// A range of dates counted back or forward from now in whole months, quarters or years
    /// (LAST_N_MONTHS, NEXT_N_QUARTERS, ...): Orw is its name, Ors the first instant of the range and
    /// Orx the instant that ends it, both as DATETIME values of the connection's secondary access.
    /// </summary>
    internal abstract class RelativeDateRange
    {
        /// <summary>The connection whose secondary access makes the date values.</summary>
        protected readonly IDataConnection2 J;

        /// <summary>N, the number of months, quarters or years of the range.</summary>
        protected int jcy;

        protected RelativeDateRange(IDataConnection2 connection)
        {
            this.J = connection;
        }

        public abstract string Orw();

        public abstract SqlValueExpression Ors();

        public abstract SqlValueExpression Orx();
    }
}
