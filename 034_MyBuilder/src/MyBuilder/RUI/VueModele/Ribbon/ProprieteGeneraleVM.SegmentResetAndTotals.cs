using System.Linq;
using MyBuilder.RUI.VueModele;

namespace MyBuilder.RUI.VueModele.Ribbon
{
    public sealed partial class ProprieteGeneraleVM
    {
        private bool _isResetRuptureSegment;

        /// <summary>
        /// Set when a change of report type resets the break segments: the open ones close.
        /// </summary>
        public bool IsResetRuptureSegment
        {
            get => _isResetRuptureSegment;
            set
            {
                _isResetRuptureSegment = value;
                if (value)
                {
                    foreach (ChampReportVM champ in _reportVM.GetChampsReport(true, true, false).Where(c => c.IsRuptureSegmentOuvert))
                        champ.IsRuptureSegmentOuvert = false;
                }
            }
        }

        /// <summary>
        /// The cross table shows totals, in rows or in columns.
        /// </summary>
        internal bool GetIsTotaux()
        {
            var propriete = _reportVM.ObjetBinded.ProprieteTableauCroise;
            return propriete.ProprieteTotalEnLigne.Totaux.Count > 0 || propriete.ProprieteTotalEnColonne.Totaux.Count > 0;
        }
    }
}
