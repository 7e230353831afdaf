using System.Collections.Generic;

namespace App.Views
{
    internal sealed
        partial class DateRangeOption
    {
        /// <summary>
        /// Every option in fixed display order, a new instance on each enumeration.
        /// </summary>
        public static IEnumerable<DateRangeOption> GetAll()
        {
            yield return new DateRangeOption(DateRangeKind.In);
            yield return new DateRangeOption(DateRangeKind.Entity_relation);
            yield return new DateRangeOption(DateRangeKind.Entity_relation_IdentityTable);
            yield return new DateRangeOption(DateRangeKind.Recursive);
        }
    }
}
