using System;
using System.Collections.Generic;

namespace MyBuilder.BI.BI.Classe
{
    public sealed partial class Total
    {
        /// <summary>
        /// A total grouped on another field is a sub-total; without one it totals the whole report.
        /// </summary>
        public bool IsSousTotal => !string.IsNullOrEmpty(_regroupementSurIdentifiant);

        public bool IsTotalGeneral => !IsSousTotal;

        /// <summary>
        /// The identifier of the field that the total is grouped on, none for a grand total.
        /// </summary>
        public IReadOnlyList<string> ReadOnlyParentesTotaux => IsSousTotal ? new[] { _regroupementSurIdentifiant } : Array.Empty<string>();
    }
}
