using System.Collections.Generic;
using MyBuilder.RUI.VueModele;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Execution.Classe;

namespace MyPage.RUI.VueModele
{
    /// <summary>
    /// Les valeurs d'un champ d'un report de tableau de bord dans les données de son modèle, un enregistrement par valeur.
    /// </summary>
    internal static class ListeValeursHelper
    {
        /// <summary>
        /// Sous le filtre where du report quand isFiltreReport, lues comme le Builder les lit (ValeursChampReport).
        /// </summary>
        internal static RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> GetListeValeurs(ReportVM reportVM, Champ champ, bool isFiltreReport)
            => ValeursChampReport.LireEnregistrements(reportVM.ObjetBinded, champ, isFiltreReport, reportVM.BuilderDC.Preference.MaxAllowedMemory);
    }
}
