/*
 * Deletes a diffused file from a diffusion as a do-only step. InternalDo removes the view model
 * from the shown collection and the bound object from ListeFichierDiffused. It strips the file's
 * rules from the selected diffusion and deletes the stored file through a StreamingClient. It then
 * marks the diffusion modified, refreshes the summary, and re-verifies the construction rules, the
 * graph rule and the diffusion rules.
 */
using System.Collections.ObjectModel;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Interface;
using MyKernel.BI.Service.Streaming;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyMessenger.RUI.VueModele;
using MyMessenger.RUI.VueModele.Interface;
using MyMessenger.RUI.VueModele.MyDiffusionVM;
using MyTranslation.FW;

// ReSharper disable LocalizableElement

internal sealed class RemoveFichierDiffusedAction : UndoRedoBase
{
    private readonly FichierDiffusedVM m_FichierDiffusedVMASupprimer;
    private readonly ObservableCollection<FichierDiffusedVM> m_ListFichierDiffusedVM;
    private readonly DiffusionVM m_DiffusionVM;
    private readonly ConfigurationServeur m_ConfigurationServeur;
    private readonly string m_Projet;

    internal RemoveFichierDiffusedAction(FichierDiffusedVM fichierDiffusedVM, ObservableCollection<FichierDiffusedVM> listFichierDiffusedVM,
        DiffusionVM diffusionVM, ConfigurationServeur configurationServeur, string projet)
        : base()
    {
        this.m_FichierDiffusedVMASupprimer = fichierDiffusedVM;
        this.m_ListFichierDiffusedVM = listFichierDiffusedVM;
        this.m_DiffusionVM = diffusionVM;
        this.m_ConfigurationServeur = configurationServeur;
        this.m_Projet = projet;
    }

    protected override void InternalDo()
    {
        // The view-model collection and the model list both lose the file, so the two stay in
        // step.
        this.m_ListFichierDiffusedVM.Remove(this.m_FichierDiffusedVMASupprimer);
        this.m_DiffusionVM.ObjetBinded.ListeFichierDiffused.Remove(this.m_FichierDiffusedVMASupprimer.ObjetBinded);

        // The selected diffusion's rule collection loses every rule belonging to the removed file.
        ObservableCollectionHelper.Remove(this.m_DiffusionVM.GetConstructionDiffusionVM().GetDiffusionSelectionnee().Regles, this.m_FichierDiffusedVMASupprimer.Regles);

        // The file is deleted by its Source name under the diffusion's unique folder in the
        // Messenger location. The using declaration disposes the client when InternalDo returns.
        using var streamingClient = new StreamingClient(this.m_ConfigurationServeur, this.m_Projet);
        streamingClient.SupprimerFichier(this.m_DiffusionVM.ObjetBinded.GetNomDossierDiffusionUnique(), this.m_FichierDiffusedVMASupprimer.Source,
            EnumEmplacementFichier.Messenger);
        this.m_DiffusionVM.IsModified = true;
        this.m_DiffusionVM.GetConstructionDiffusionVM().MettreAJourResume();

        // Verification comes after the removals and the summary update, so it sees the diffusion
        // without the file.
        this.m_DiffusionVM.GetConstructionDiffusionVM().Regles.Verifier();
        this.m_DiffusionVM.RegleContientTypeGraphePbDiffusion.Verifier();
        this.m_DiffusionVM.GetConstructionDiffusionVM().DiffusionVM.Regles.Verifier();

        // Il n'y a pas d'update sur le FIchierDiffused car il a été supprimer du parent
    }

    protected override void InternalUnDo()
    {
        // Ne doit pas etre appelé car c'est action avec que un Do
    }

    /// <summary>
    /// This returns true unconditionally.
    /// </summary>
    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return Traduction.rs_SupprimerFichierDiffuser;
    }
}
