using System;
using System.Linq;
using GalroVik.FW.Classe;
using MyBuilder.BI.MyPreference.Classe;
using MyException.FW.Classe;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace MyBuilder.RUI.VueModele;

public partial class ManagerConfigurationBuilderPageVM
{
    /// <summary>
    /// Loads the configured project servers again and lists them with their projects.
    /// </summary>
    internal RetourAvecErreur ChargerServeursProjets()
    {
        var retour = new RetourAvecErreur(ManagerConfigurationProjet.ChargerServeurs());
        if (retour.IsOperationReussie)
            RemplirServeursProjets();
        return retour;
    }

    /// <summary>
    /// The project of that name that the server serves to that account, or null.
    /// </summary>
    internal SourceProjetClientVM GetSourceProjetVMToOpenByIdCompte(string projet, string serveur, int idCompte)
    {
        return ServeursProjets.Where(s => s.NomServeur == serveur && s.ObjetBinded.Compte.Id == idCompte)
            .SelectMany(s => s.Projets).FirstOrDefault(p => p.Nom == projet);
    }

    /// <summary>
    /// A recent model whose project is not open: the project of its server and name is opened, then its folder
    /// and model are chosen as one undoable step.
    /// </summary>
    internal void ChargerModele(ModeleRecent modeleRecent)
    {
        var source = AllSources.OfType<SourceProjetClientVM>().FirstOrDefault(s => string.Equals(s.NomServeur, modeleRecent.NomServeur, StringComparison.OrdinalIgnoreCase) && s.Nom == modeleRecent.NomConfiguration);
        if (source == null)
        {
            Prompt.ShowMessage(string.Format(Traduction.rs_Projet0IntrouvableSurServeur1, modeleRecent.NomConfiguration, modeleRecent.NomServeur));
            return;
        }
        if (!SelectionnerSourceProjet(source, false))
            return;
        _builderBaseDC.UndoRedoManager.AjouterEtDo(new SelectSourceUndoAction(_builderBaseDC.ReportVM, source, modeleRecent.NomDossier, modeleRecent.NomModele));
        AfficherModeleCharger(modeleRecent);
    }

    /// <summary>
    /// The recent model that was opened goes back to the top of the list.
    /// </summary>
    internal void AfficherModeleCharger(ModeleRecent modeleRecent) => InsertRecentModel(modeleRecent);
}
