using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyKernel.RUI.VueModele.Interface;

namespace MyBuilder.RUI.VueModele
{
    public sealed partial class MultiReportDC
    {
        /// <summary>
        /// The final report's candidate links: in the final report's group of each sub-report, the field that carries the
        /// parent/child link identifier; taken in the sub-reports' order, they make one link when any sub-report has one.
        /// </summary>
        private List<LiaisonVM> GetLiaisonsReportFinal()
        {
            var groupes = ChampVMHelper.EnumererArbreChamp(ReportFinalVM.SelectedComplementModeleVM.ChampsDestinations).OfType<ChampGroupeComplementVM>().ToList();
            var champs = SousReports.Select(sousReport => groupes.FirstOrDefault(groupe => groupe.Identifiant == sousReport.Identifiant)?
                .Liste.OfType<ChampComplementVM>().FirstOrDefault(champ => champ.Identifiant == LiaisonDetail.CONSTANTE_ID_LIAISON_PARENT_FILS)).ToList();
            return champs.Any(champ => champ != null) ? [GenererLaison(champs)] : [];
        }
    }
}
