/*
 * Undoable step that applies the edits from a file-origin editing form to an attached file of an
 * email diffusion. The constructor takes the diffused file and its configuration. When the
 * configuration forces an upload, it registers an UploadFileAction as a sub-action that receives
 * the file's current source and the new origin. Do copies the source, data kind, attached name,
 * format, spreadsheet options, CSV delimiters and regional options onto the file, then marks the
 * diffusion modified and refreshes the summary. The post-do and post-undo steps re-run the file
 * rules and the construction and diffusion rules, so the warnings reflect the new settings.
 */
using GalroVik.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.Helper;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.BI.MyEnum;
using MyMessenger.RUI.VueModele;
using MyCore.FW.Helper;
using MyFile.Data.Helper;
using MyKernel.RUI.UndoRedo;
using MyTableur.FW.FW.MyEnum;
using MyTranslation.FW;

internal sealed class ModifyAttachmentAction : UndoRedoBase
{
    #region private

    private readonly FichierOrigineEditVM _fichierOrigineEdit;
    private readonly DiffusionEmailVM _diffusionModified;
    private readonly FichierDiffusedVM _fichierModified;
    private readonly bool _forceUpload;
    private readonly ConfigurationFichierOrigineVM _configurationFichierOrigineTemp;

    #endregion private

    #region constructeur

    internal ModifyAttachmentAction(FichierOrigineEditVM fichierOrigineEdit, ConfigurationServeur configurationServeur, DiffusionEmailVM diffusionModified, string emplacement)
    {
        _fichierOrigineEdit = fichierOrigineEdit;
        _diffusionModified = diffusionModified;
        _fichierModified = fichierOrigineEdit.GetFichierDiffused();
        _configurationFichierOrigineTemp = fichierOrigineEdit.ConfigurationFichierOrigine;

        // Read once at construction, so changing the flag afterwards changes neither whether this
        // action uploads nor how Do sets the source.
        _forceUpload = _configurationFichierOrigineTemp.IsForcerUpload;

        if (_forceUpload)
        {
            // The sub-action gets the file's source before Do changes it, as the path to delete,
            // and the origin file as the one to send, inside the diffusion's unique folder name.
            AddSousAction(new UploadFileAction(configurationServeur, emplacement, _diffusionModified.ObjetBinded.GetNomDossierDiffusionUnique(), _fichierModified.Source, _configurationFichierOrigineTemp.FichierOrigine));
        }
    }

    #endregion constructeur

    #region Methode

    protected override void InternalDo()
    {
        if (_forceUpload)
        {
            // With a forced upload, the source keeps only the file name taken from the origin;
            // otherwise it keeps the origin as given.
            _fichierModified.Source = PathHelper.GetNomFichier(_configurationFichierOrigineTemp.FichierOrigine, true);
        }
        else
        {
            _fichierModified.Source = _configurationFichierOrigineTemp.FichierOrigine;
        }
        // The data kind is set before the scan-error check below, which reads it back from the
        // file.
        _fichierModified.DonneeDuFichier = _fichierOrigineEdit.ConfigurationFichierOrigine.SelectedDonneeFichier.Valeur;
        _fichierModified.ObjetBinded.NomDuFichier = _fichierOrigineEdit.ConfigurationFichierOrigine.NomFichierJoint;

        // The format is left unchanged when none is selected, matching InternalIsUtile, which
        // ignores the format in that case.
        if (_fichierOrigineEdit.ConfigurationFichierOrigine.SelectedFormatFichier != null)
        {
            _fichierModified.ObjetBinded.Format = _fichierOrigineEdit.ConfigurationFichierOrigine.SelectedFormatFichier.Valeur;
        }

        _fichierModified.ObjetBinded.IsSupprimerCommentairesTelbeZa = _fichierOrigineEdit.ConfigurationFichierOrigine.IsSupprimerCommentairesTelbeZa;
        _fichierModified.ObjetBinded.IsActualiserTcd = _fichierOrigineEdit.ConfigurationFichierOrigine.IsActualiserTcd;
        _fichierModified.ObjetBinded.DelimiteurCSV = _fichierOrigineEdit.ConfigurationFichierOrigine.DelimiteurCSV;
        _fichierModified.ObjetBinded.DelimiteurTexte = _fichierOrigineEdit.ConfigurationFichierOrigine.DelimiteurTexte;

        // The regional options are copied field by field into the file's existing OptionRegionale
        // object.
        _fichierModified.ObjetBinded.OptionRegionale.IsOptionSystem = _fichierOrigineEdit.ConfigurationFichierOrigine.IsOptionSystemCSV;
        _fichierModified.ObjetBinded.OptionRegionale.SeparateurDecimale = _fichierOrigineEdit.ConfigurationFichierOrigine.SeparateurDecimale;
        _fichierModified.ObjetBinded.OptionRegionale.SeparateurMillier = _fichierOrigineEdit.ConfigurationFichierOrigine.SeparateurMillier;
        _fichierModified.ObjetBinded.OptionRegionale.SeparateurDate = _fichierOrigineEdit.ConfigurationFichierOrigine.SeparateurDate;
        _fichierModified.ObjetBinded.OptionRegionale.FormatDate = _fichierOrigineEdit.ConfigurationFichierOrigine.FormatDate;

        // Scan errors are cleared only for these two data kinds; other kinds keep them for
        // RegleErreursScanClasseur to check after Do.
        if (_fichierModified.DonneeDuFichier.IsIn(EnumDonneeFichier.SansMiseAJour, EnumDonneeFichier.FichierAvecContenuGras))
        {
            _fichierModified.erreursScan.Clear();
        }
        // The diffusion is marked modified before the summary is rebuilt, so the summary is built
        // from the updated file.
        _diffusionModified.MarkModified();
        _diffusionModified.GetDiffusionVM().GetConstructionDiffusion().MettreAJourResume();
    }

    protected override void InternalPostDo()
    {
        // File rules run before the construction and diffusion rules, which may read the file
        // rules' results.
        _fichierModified.RegleFichierExiste.Verifier();
        _fichierModified.RegleFichierGraphique.Verifier();
        _fichierModified.RegleErreursScanClasseur.Verifier();
        _diffusionModified.GetConstructionDiffusionVM().Regles.Verifier();
        _diffusionModified.GetDiffusionVM().Regles.Verifier();
    }

    /// <summary>
    /// Post-undo re-runs the same rules as post-do except the scan-error rule.
    /// </summary>
    protected override void InternalPostUnDo()
    {
        _fichierModified.RegleFichierExiste.Verifier();
        _fichierModified.RegleFichierGraphique.Verifier();
        _diffusionModified.GetConstructionDiffusionVM().Regles.Verifier();
        _diffusionModified.GetDiffusionVM().Regles.Verifier();
    }

    protected override void InternalUnDo()
    {

    }

    /// <summary>
    /// A forced upload always counts as a change. Otherwise any difference between the diffused
    /// file and the edit values makes the step worth recording. A null SelectedFormatFichier is
    /// not counted as a format change.
    /// </summary>
    protected override bool InternalIsUtile()
    {
        return _forceUpload ||
               _fichierModified.Source != _fichierOrigineEdit.ConfigurationFichierOrigine.FichierOrigine ||
               (_fichierOrigineEdit.ConfigurationFichierOrigine.SelectedFormatFichier != null &&
                _fichierModified.ObjetBinded.Format != _fichierOrigineEdit.ConfigurationFichierOrigine.SelectedFormatFichier.Valeur) ||
               _fichierModified.ObjetBinded.IsSupprimerCommentairesTelbeZa != _fichierOrigineEdit.ConfigurationFichierOrigine.IsSupprimerCommentairesTelbeZa||
               _fichierModified.ObjetBinded.IsActualiserTcd != _fichierOrigineEdit.ConfigurationFichierOrigine.IsActualiserTcd ||
               _fichierModified.DonneeDuFichier != _fichierOrigineEdit.ConfigurationFichierOrigine.SelectedDonneeFichier.Valeur ||
               _fichierModified.ObjetBinded.NomDuFichier != _fichierOrigineEdit.ConfigurationFichierOrigine.NomFichierJoint ||
               _fichierModified.ObjetBinded.DelimiteurCSV != _fichierOrigineEdit.ConfigurationFichierOrigine.DelimiteurCSV ||
               _fichierModified.ObjetBinded.DelimiteurTexte != _fichierOrigineEdit.ConfigurationFichierOrigine.DelimiteurTexte ||
               _fichierModified.ObjetBinded.OptionRegionale.IsOptionSystem != _fichierOrigineEdit.ConfigurationFichierOrigine.IsOptionSystemCSV ||
               _fichierModified.ObjetBinded.OptionRegionale.SeparateurDecimale != _fichierOrigineEdit.ConfigurationFichierOrigine.SeparateurDecimale ||
               _fichierModified.ObjetBinded.OptionRegionale.SeparateurMillier != _fichierOrigineEdit.ConfigurationFichierOrigine.SeparateurMillier ||
               _fichierModified.ObjetBinded.OptionRegionale.SeparateurDate != _fichierOrigineEdit.ConfigurationFichierOrigine.SeparateurDate ||
               _fichierModified.ObjetBinded.OptionRegionale.FormatDate != _fichierOrigineEdit.ConfigurationFichierOrigine.FormatDate;
    }

    public override string GetLibelle()
    {
        return Traduction.rs_ModifierPieceJointe;
    }

    #endregion Methode
}
