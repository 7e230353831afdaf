using System.Linq;
using MyBuilder.Engine.MyEnum;

namespace MyBuilder.RUI.VueModele
{
    /// <summary>
    /// The cross table's refreshes after its totals, sparklines or report type changed outside its own setters.
    /// </summary>
    public sealed partial class TableauCroiseVM
    {
        /// <summary>
        /// The result changed: the sparklines and the report's rules are read again.
        /// </summary>
        internal void RafraichirResultat()
        {
            NotifySparklineChanged();
            _reportVM.RegleVM.Verifier();
        }

        internal void RafraichirTotalLigne() => NotifyTotalHautBasChanged();

        internal void RafraichirTotalColonne() => NotifyTotalGaucheDroiteChanged();

        /// <summary>
        /// A cross table shows its column fields.
        /// </summary>
        internal void RendreVisibleColonnes()
        {
            foreach (var champ in _reportVM.ListeChampsColonnes.Where(c => !c.IsChampVisible))
                champ.IsChampVisible = true;
        }

        /// <summary>
        /// The report becomes a pivot table: the cross table's own totals and sparklines are dropped.
        /// </summary>
        internal void ClearTousAttributs()
        {
            var propriete = ObjetBinded.ProprieteTableauCroise;
            propriete.ProprieteTotalEnLigne.Totaux.Clear();
            propriete.ProprieteTotalEnLigne.PositionTotal = EnumPositionElement.Aucun;
            propriete.ProprieteTotalEnColonne.Totaux.Clear();
            propriete.ProprieteTotalEnColonne.PositionTotal = EnumPositionElement.Aucun;
            propriete.SparklineLigne = EnumPositionElement.Aucun;
            propriete.SparklineColonne = EnumPositionElement.Aucun;
            NotifyTotalHautBasChanged();
            NotifyTotalGaucheDroiteChanged();
            NotifySparklineChanged();
        }

        /// <inheritdoc cref="ClearTousAttributs" />
        internal void SupprimerTCD() => ClearTousAttributs();
    }
}
