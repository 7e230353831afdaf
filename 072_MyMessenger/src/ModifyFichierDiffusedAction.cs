/*
 * Copies the edits from a diffused-file configuration dialog onto the FichierDiffusedVM and its
 * bound object as one undo step. When the origin configuration forces an upload, the constructor
 * queues an UploadFileAction sub-action, and InternalDo stores only the file name as Source.
 * Otherwise Source takes the whole origin path. InternalDo copies format, flags, existing-file
 * handling, and CSV and regional options. It then marks the diffusion modified and refreshes the
 * summary. The post-do and post-undo hooks re-verify the file, diffusion and condition rules.
 * InternalIsUtile compares each copied value, so an unchanged dialog gives a useless action.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.Versioning;
using System.ServiceModel;
using MyCore.FW.Helper;
using MyFile.Data.Helper;
using GalroVik.FW;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.RUI.Attributes;
using GalroVik.RUI.Extensions;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.RUI.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue;
using MyKernel.RUI.VueModele;
using MyMessenger.BI.BI.MyEnum;
using MyMessenger.RUI.VueModele;
using MyTableur.FW;
using MyTableur.FW.BI.Data.Classe;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Extension;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.RUI.Vue;
using MyTableur.FW.RUI.VueModele;
using MyTranslation.FW;

internal class ModifyFichierDiffusedAction : UndoRedoBase
{
    private readonly ConfigurationFichierDiffusedBaseVM m_ConfigurationFichierDiffusedBaseVM;
    private readonly DiffusionReseauLocalVM m_DiffusionReseauLocalVM;
    private readonly FichierDiffusedVM m_FichierDiffusedVM;
    /// <summary>
    /// This is a snapshot of IsForcerUpload taken at construction. The sub-action, the Source form
    /// and InternalIsUtile all follow it, so toggling the option later does not change this action.
    /// </summary>
    private readonly bool m_IsVersionEnCour;
    private readonly ConfigurationFichierOrigineVM m_ConfigurationFichierOrigineVM;

    internal ModifyFichierDiffusedAction(ConfigurationFichierDiffusedBaseVM configurationFichierDiffusedBaseVM, ConfigurationServeur configurationServeur,
        DiffusionReseauLocalVM diffusionReseauLocalVM, string projet)
        : base()
    {
        this.m_ConfigurationFichierDiffusedBaseVM = configurationFichierDiffusedBaseVM;
        this.m_DiffusionReseauLocalVM = diffusionReseauLocalVM;
        // Only the references are taken here. InternalDo reads the dialog's property values when
        // it runs.
        this.m_FichierDiffusedVM = configurationFichierDiffusedBaseVM.GetFichierDiffused();
        this.m_ConfigurationFichierOrigineVM = configurationFichierDiffusedBaseVM.ConfigurationFichierOrigine;

        this.m_IsVersionEnCour = this.m_ConfigurationFichierOrigineVM.IsForcerUpload;
        if (this.m_IsVersionEnCour)
        {
            // The upload goes to the diffusion's unique folder under the current Source.
            // FichierOrigine carries the ! assertion, so it must be set whenever IsForcerUpload is
            // true.
            this.AddSousAction(new UploadFileAction(configurationServeur, projet, this.m_DiffusionReseauLocalVM.ObjetBinded.GetNomDossierDiffusionUnique(),
                this.m_FichierDiffusedVM.Source, this.m_ConfigurationFichierOrigineVM.FichierOrigine!));
        }
    }

    protected override void InternalDo()
    {
        // With a forced upload, Source keeps only what PathHelper.GetNomFichier returns for the
        // origin. Without one, Source keeps the full origin path.
        if (this.m_IsVersionEnCour)
        {
            this.m_FichierDiffusedVM.Source = PathHelper.GetNomFichier(this.m_ConfigurationFichierOrigineVM.FichierOrigine!, true);
        }
        else
        {
            this.m_FichierDiffusedVM.Source = this.m_ConfigurationFichierOrigineVM.FichierOrigine!;
        }

        // SelectedDonneeFichier is dereferenced, so it must never be null here.
        this.m_FichierDiffusedVM.DonneeDuFichier = this.m_ConfigurationFichierOrigineVM.SelectedDonneeFichier.Valeur;
        this.m_FichierDiffusedVM.ObjetBinded.Destination = this.m_ConfigurationFichierDiffusedBaseVM.Destination;

        // A null selected format leaves the previous Format in place. InternalIsUtile treats that
        // case as unchanged too.
        if (this.m_ConfigurationFichierOrigineVM.SelectedFormatFichier is not null)
        {
            this.m_FichierDiffusedVM.ObjetBinded.Format = this.m_ConfigurationFichierOrigineVM.SelectedFormatFichier.Valeur;
        }

        this.m_FichierDiffusedVM.ObjetBinded.IsSupprimerCommentairesTelbeZa = this.m_ConfigurationFichierOrigineVM.IsSupprimerCommentairesTelbeZa;
        this.m_FichierDiffusedVM.ObjetBinded.IsEnvoiCopieExpediteur = this.m_ConfigurationFichierOrigineVM.IsExpediteurEnCopie;
        this.m_FichierDiffusedVM.ObjetBinded.IsActualiserTcd = this.m_ConfigurationFichierOrigineVM.IsActualiserTcd;

        // SelectedGestionFichierExistant is dereferenced and must be set.
        this.m_FichierDiffusedVM.ObjetBinded.GestionFichierExistant = this.m_ConfigurationFichierDiffusedBaseVM.SelectedGestionFichierExistant.Valeur;
        this.m_FichierDiffusedVM.ObjetBinded.PathAncienFichier = this.m_ConfigurationFichierDiffusedBaseVM.AncienFichier;

        this.m_FichierDiffusedVM.ObjetBinded.DelimiteurCSV = this.m_ConfigurationFichierOrigineVM.DelimiteurCSV;
        this.m_FichierDiffusedVM.ObjetBinded.DelimiteurTexte = this.m_ConfigurationFichierOrigineVM.DelimiteurTexte;
        this.m_FichierDiffusedVM.ObjetBinded.OptionRegionale.IsOptionSystem = this.m_ConfigurationFichierOrigineVM.IsOptionSystemCSV;
        this.m_FichierDiffusedVM.ObjetBinded.OptionRegionale.SeparateurDecimale = this.m_ConfigurationFichierOrigineVM.SeparateurDecimale;
        this.m_FichierDiffusedVM.ObjetBinded.OptionRegionale.SeparateurMillier = this.m_ConfigurationFichierOrigineVM.SeparateurMillier;
        this.m_FichierDiffusedVM.ObjetBinded.OptionRegionale.SeparateurDate = this.m_ConfigurationFichierOrigineVM.SeparateurDate;
        this.m_FichierDiffusedVM.ObjetBinded.OptionRegionale.FormatDate = this.m_ConfigurationFichierOrigineVM.FormatDate;

        // Scan errors are cleared only for the TCDCalc and AutocomCalc data kinds. For every other
        // kind they are kept.
        if (this.m_FichierDiffusedVM.DonneeDuFichier.IsIn(EnumDonneeFichier.TCDCalc, EnumDonneeFichier.AutocomCalc))
        {
            this.m_FichierDiffusedVM.erreursScan.Clear();
        }

        // The summary is refreshed after all values are written, so it reads the new settings.
        this.m_DiffusionReseauLocalVM.MarkModified();

        this.m_DiffusionReseauLocalVM.GetDiffusionVM().GetConstructionDiffusionVM().MettreAJourResume();
    }

    protected override void InternalPostDo()
    {
        // This runs after InternalDo. RegleDestination is checked only for Email diffusions. The
        // other file rules, the construction rules and the diffusion rules are checked every time.
        // Each condition of the construction re-verifies its rules last.
        this.m_FichierDiffusedVM.RegleFichierExiste.Verifier();
        if (this.m_DiffusionReseauLocalVM.ObjetBinded.Type is EnumTypeDiffusion.Email)
        {
            this.m_FichierDiffusedVM.RegleDestination.Verifier();
        }

        this.m_FichierDiffusedVM.RegleFichierGraphique.Verifier();
        this.m_FichierDiffusedVM.RegleErreursScanClasseur.Verifier();
        this.m_DiffusionReseauLocalVM.GetConstructionDiffusionVM().Regles.Verifier();
        this.m_DiffusionReseauLocalVM.GetDiffusionVM().Regles.Verifier();
        this.m_DiffusionReseauLocalVM.GetConstructionDiffusionVM().ConditionsVM.ForEach(x => x.ReverifierRegles());
    }

    protected override void InternalPostUnDo()
    {
        // Same rule checks as InternalPostDo, run after an undo.
        this.m_FichierDiffusedVM.RegleFichierExiste.Verifier();
        if (this.m_DiffusionReseauLocalVM.ObjetBinded.Type is EnumTypeDiffusion.Email)
        {
            this.m_FichierDiffusedVM.RegleDestination.Verifier();
        }

        this.m_FichierDiffusedVM.RegleFichierGraphique.Verifier();
        this.m_FichierDiffusedVM.RegleErreursScanClasseur.Verifier();
        this.m_DiffusionReseauLocalVM.GetConstructionDiffusionVM().Regles.Verifier();
        this.m_DiffusionReseauLocalVM.GetDiffusionVM().Regles.Verifier();
        this.m_DiffusionReseauLocalVM.GetConstructionDiffusionVM().ConditionsVM.ForEach(x => x.ReverifierRegles());
    }

    protected override void InternalUnDo()
    {
    }

    protected override bool InternalIsUtile()
    {
        // With a forced upload this whole check is skipped and the method returns true. Otherwise
        // Source and Destination must match before the detailed comparison.
        if (!this.m_IsVersionEnCour && this.m_FichierDiffusedVM.Source == this.m_ConfigurationFichierOrigineVM.FichierOrigine &&
            this.m_FichierDiffusedVM.ObjetBinded.Destination == this.m_ConfigurationFichierDiffusedBaseVM.Destination)
        {
            // A single difference returns true. For example, if only DelimiteurCSV changed from
            // ";" to ",", that comparison fails and the action counts as useful. A null selected
            // format counts as matching.
            if ((this.m_ConfigurationFichierOrigineVM.SelectedFormatFichier is null ||
                 this.m_FichierDiffusedVM.ObjetBinded.Format == this.m_ConfigurationFichierOrigineVM.SelectedFormatFichier.Valeur) &&
                this.m_FichierDiffusedVM.ObjetBinded.IsSupprimerCommentairesTelbeZa == this.m_ConfigurationFichierOrigineVM.IsSupprimerCommentairesTelbeZa &&
                this.m_FichierDiffusedVM.ObjetBinded.IsEnvoiCopieExpediteur == this.m_ConfigurationFichierOrigineVM.IsExpediteurEnCopie &&
                this.m_FichierDiffusedVM.ObjetBinded.IsActualiserTcd == this.m_ConfigurationFichierOrigineVM.IsActualiserTcd &&
                this.m_FichierDiffusedVM.DonneeDuFichier == this.m_ConfigurationFichierOrigineVM.SelectedDonneeFichier.Valeur &&
                this.m_FichierDiffusedVM.ObjetBinded.GestionFichierExistant == this.m_ConfigurationFichierDiffusedBaseVM.SelectedGestionFichierExistant.Valeur &&
                this.m_FichierDiffusedVM.ObjetBinded.PathAncienFichier == this.m_ConfigurationFichierDiffusedBaseVM.AncienFichier &&
                this.m_FichierDiffusedVM.ObjetBinded.DelimiteurCSV == this.m_ConfigurationFichierOrigineVM.DelimiteurCSV &&
                this.m_FichierDiffusedVM.ObjetBinded.DelimiteurTexte == this.m_ConfigurationFichierOrigineVM.DelimiteurTexte &&
                this.m_FichierDiffusedVM.ObjetBinded.OptionRegionale.IsOptionSystem == this.m_ConfigurationFichierOrigineVM.IsOptionSystemCSV &&
                this.m_FichierDiffusedVM.ObjetBinded.OptionRegionale.SeparateurDecimale == this.m_ConfigurationFichierOrigineVM.SeparateurDecimale &&
                this.m_FichierDiffusedVM.ObjetBinded.OptionRegionale.SeparateurMillier == this.m_ConfigurationFichierOrigineVM.SeparateurMillier &&
                this.m_FichierDiffusedVM.ObjetBinded.OptionRegionale.SeparateurDate == this.m_ConfigurationFichierOrigineVM.SeparateurDate &&
                this.m_FichierDiffusedVM.ObjetBinded.OptionRegionale.FormatDate == this.m_ConfigurationFichierOrigineVM.FormatDate)
            {
                // Every copied value equals the dialog's value, so applying would change nothing.
                return false;
            }
        }

        return true;
    }

    public override string GetLibelle()
    {
        return Traduction.rs_ModifierFichierDiffuser;
    }
}
