/*
 * Yields a fresh DateRangeOption for each of the four kinds Depuis1Mois, Depuis3Mois, Depuis6Mois
 * and Depuis1An, always in that order.
 */
using System.Collections.Generic;

namespace App.Views
{
    internal sealed
        partial class DateRangeOption
    {
        public static IEnumerable<DateRangeOption> GetAll()
        {
            yield return new DateRangeOption(DateRangeKind.Depuis1Mois);
            yield return new DateRangeOption(DateRangeKind.Depuis3Mois);
            yield return new DateRangeOption(DateRangeKind.Depuis6Mois);
            yield return new DateRangeOption(DateRangeKind.Depuis1An);
        }
    }
}
