/*
 * Records the choice of a data source for a report as an undoable step, together with the
 * published folder and model when the source is not a local file. The constructor snapshots the
 * report's current source, view state and the names of its selected folder and model. Do selects
 * the new source, looks up the folder and model by name and switches to the field view. Undo
 * reselects the old source and restores the folder, model and view state from the snapshot.
 */
using System.Linq.Expressions;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.Chart.Tableau;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele.Tableur;
using MyKernel.RUI.VueModele.Tableur.TableauCroise;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyTranslation.FW;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Exceptions;
using GalroVik.RUI.VueModele.Interface;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Module;
using MyKernel.RUI.Module;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele.NonSerialized;
using MyFile.Data;

internal sealed class SelectSourceUndoAction : UndoRedoBase
{
    private readonly ReportVM _repportVM;
    private readonly ISourceVM<SourceBase> _source;
    private readonly string _dossierPublished;
    private readonly string _modelePublished;
    private readonly EnumEtatVisualisationBuilder _etatVisulisationBuilder;
    private readonly ISourceVM<SourceBase> _newSource;
    private readonly string _dossierPubliedStr;
    private readonly string _modelePubliedStr;
    private readonly bool _sourceEstFichierLocale;

    public SelectSourceUndoAction(ReportVM repportVM, ISourceVM<SourceBase> newSource, string dossierPubliedStr, string modelePubliedStr)
    {
        _repportVM = repportVM;
        _etatVisulisationBuilder = repportVM.EtatVisualisationBuilder;
        _source = repportVM.SelectedSourceBaseVM;
        // The folder and model names stay null when nothing is selected, which makes Undo skip
        // restoring them.
        if (_repportVM.SelectedDossierPublied != null)
            _dossierPublished = _repportVM.SelectedDossierPublied.Nom;
        if (_repportVM.SelectedModelePubliedVM != null)
            _modelePublished = _repportVM.SelectedModelePubliedVM.Nom;
        _newSource = newSource;
        _dossierPubliedStr = dossierPubliedStr;
        _modelePubliedStr = modelePubliedStr;
        // Decided once, from the new source; it chooses both the path Do takes and the label text.
        _sourceEstFichierLocale = newSource.ObjetBinded.IsSourceFichier();
    }

    protected override void InternalDo()
    {
        if (this._newSource != null)
        {
            // A refused selection marks the step aborted and returns before any folder, model or
            // view state is touched.
            if (!_repportVM.SelectionnerSource(this._newSource))
            {
                IsAborted = true;
                return;
            }
        }
        if (!_sourceEstFichierLocale)
        {
            var dossier = MyKernel.BI.BI.Helper.NomHelper.GetByNomOrDefault(_repportVM.SelectedSourceProjetBuilder.Dossiers, _dossierPubliedStr,p=>p.Nom);
            this._repportVM.SelectDossierPublied(dossier);
            // The model is searched among the models allowed by the folder just selected, and it
            // must pass IsSelectionModeleValide before anything is applied.
            var model = MyKernel.BI.BI.Helper.NomHelper.GetByNomOrDefault(_repportVM.SelectedDossierPublied.ModelesAutorised, _modelePubliedStr);
            if(!this._repportVM.IsSelectionModeleValide(model))
            {
                IsAborted = true;
                return;
            }
            this._repportVM.SelectModelePublied(model);
            // Reached only after the model has passed validation and been selected.
            this._repportVM.ApplyPendingModeleSource();
        }
        // Reached on both the local and the published path, but not after an abort.
        this._repportVM.EtatVisualisationBuilder = EnumEtatVisualisationBuilder.VueChamp;
    }

    protected override void InternalUnDo()
    {
        this._repportVM.SelectionnerSource(_source);
        if (!string.IsNullOrEmpty(_dossierPublished))
        {
            var dossier = MyKernel.BI.BI.Helper.NomHelper.GetByNomOrDefault(_repportVM.SelectedSourceProjetBuilder.Dossiers, _dossierPublished, p => p.Nom);
            this._repportVM.SelectDossierPublied(dossier);

        }
        if (!string.IsNullOrEmpty(_modelePublished))
        {
            // Searched in the folder restored just above, which is why the folder has to be
            // restored before the model.
            var model = MyKernel.BI.BI.Helper.NomHelper.GetByNomOrDefault(_repportVM.SelectedDossierPublied.ModelesAutorised, _modelePublished);
            this._repportVM.SelectModelePublied(model);
        }
        this._repportVM.EtatVisualisationBuilder = _etatVisulisationBuilder;
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        if (this._sourceEstFichierLocale)
            return string.Format(Traduction.rs_SelectionDeLaSourceLocaleX, this._newSource.Nom);
        else
            return string.Format(Traduction.rs_SelectionDuModeleRecentX, this._modelePubliedStr);
    }
}
