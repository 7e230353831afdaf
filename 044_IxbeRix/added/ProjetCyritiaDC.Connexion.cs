using MyKernel.BI.Persistance.Classe;

namespace IxbeRix.RUI.VueModele
{
    public sealed partial class ProjetCyritiaDC
    {
        /// <summary>
        /// Asks the project server for the project's version; when it no longer answers, the error is shown and the
        /// program returns to its home screen.
        /// </summary>
        internal void VerifierSiToujoursConnecte()
        {
            var retour = ((PersistanceMySystemClientLecture)_Source.PersistanceProjet.GetPersistance()).GetVersionProjet();
            if (!retour.IsOperationReussie)
            {
                GalroVik.FW.Classe.Prompt.ShowRetourAvecErreur(retour, string.Empty);
                _cyritia.InnerRetourAccueilExecute(false, false, false);
            }
        }
    }
}
