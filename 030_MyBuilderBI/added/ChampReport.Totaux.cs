using MyBuilder.Engine.Interface;
using MyBuilder.Engine.MyEnum;

namespace MyBuilder.BI.BI.Classe
{
    public partial class ChampReport
    {
        /// <summary>
        /// The identifiers of the fields that the field's sub-totals are grouped on.
        /// </summary>
        public IEnumerable<string> ReadOnlyParentesTotaux => GetTotaux().SelectMany(t => t.ReadOnlyParentesTotaux);

        /// <summary>
        /// Les totaux du listing (ceux du report, pour un champ de listing) puis les sous-totaux du champ (the order that its
        /// caller GetTotauxReverse relies on: "listing and subtotal totals come first").
        /// </summary>
        private IEnumerable<IReadOnlyTotal> GetTotauxListingEtSousTotal()
        {
            if (Fonction == EnumFonction.Listing && Owner is ReportExecutableBase report && report.ProprieteListing != null)
            {
                foreach (var total in report.ProprieteListing.ProprieteTotalListing.Totaux)
                {
                    yield return total;
                }
            }

            foreach (var total in GetTotaux())
            {
                yield return total;
            }
        }
    }
}
