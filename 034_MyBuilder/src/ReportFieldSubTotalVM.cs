/*
 * Backs a window for editing the subtotal settings of one report field. The constructor reads the
 * field's function and the report's type, wraps the field's SousTotal in a ProprieteSousTotalVM
 * and formats a window title from the field name, and both are exposed read-only for binding.
 * Changes are recorded for undo/redo through a SousTotalChangeAction built from this view model,
 * the field and the report, while a creation undo step is refused with an exception.
 */
using Microsoft.Win32;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.MyEnum;
using MyBuilder.Engine.MyEnum.ManagerVersion;
using MyBuilder.Engine.SpreadSheet.Classe.BuilderModele.ModeleObjet;
using MyBuilder.Engine.Tableur.Classe;
using MyBuilder.RUI.Theme.Helper;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.MyEnum;
using MyBuilder.RUI.VueModele.BuilderVM;
using MyBuilder.RUI.VueModele.BuilderVM.Class;
using MyBuilder.RUI.VueModele.BuilderVM.Class.Excel;
using MyBuilder.RUI.VueModele.DataSource;
using MyBuilder.RUI.VueModele.Filtre.Filtrage;
using MyBuilder.RUI.VueModele.Filtre.Filtrage.Variable;
using MyBuilder.RUI.VueModele.Filtre.SRT;
using MyBuilder.RUI.VueModele.Filtre.SRT.SRTParametre;
using MyBuilder.RUI.VueModele.OutilVM;
using MyBuilder.RUI.VueModele.RevitMappingVM;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyFile.Data;
using GalroVik.BI.Primitive;
using GalroVik.FW;
using GalroVik.FW.Helper;
using GalroVik.RUI;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Primitive;
using GalroVik.RUI.VueModele;
using MyIdentity.BI.Helper.CentraleLicenceHelper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Classe.Primitive;
using MyKernel.BI.Helper;
using MyKernel.BI.Helper.VueModeleHelper;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.RUI;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Cellule;
using MyKernel.RUI.VueModele.Cellule.SelectionRechercheTri;
using MyOffice.FW.Class;
using MyOffice.FW.Win.Excel;
using MyPersistance.FW;
using MyTableur.FW.FW.Enumeration;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.Primitive.Enumeration;
using MyTranslation.FW;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Windows;
using Label = System.Windows.Controls.Label;
using System.Runtime.CompilerServices;
using MyBuilder.RUI.VueModele.Cellule;
using MyBuilder.Engine.Classe.Exception;
using MyKernel.FW;
using MyBuilder.RUI.VueModele.Filtre.Filtrage.Excel;
using MyKernel.BI.Service.Persistance;
using AutorisationLicence.RPC.Client.Service.Persistance;
using MyKernel.RPC.Client;
using MyKernel.BI.Service.SystemIntegration;
using MyBuilder.BI.Service;
using MyBuilder.RPC.Client.Service.Persistance.ProjetBuilderPersistanceHelper;
using System.ServiceModel;
using MyBuilder.RUI.VueModele.Filtre.Filtrage.Systeme.Email;
using MyBuilder.RUI.VueModele.Filtre.Filtrage.Systeme.Email.Pdf;
using MyBuilder.RUI.VueModele.Filtre.Filtrage.Systeme.Email.Pdf.Excel;
using MyBuilder.RUI.VueModele.Filtre.Filtrage.SystemeVM;
using MyBuilder.RUI.VueModele.RevitMappingVM.AbstractMappingVM;
using MyBuilder.RUI.VueModele.RevitMappingVM.MappingSyntheseVM;
using GalroVik.RUI.VueModele.Interface;
using System.Linq.Expressions;


/// <summary>
/// Holds no editable subtotal values itself; they live in the ProprieteSousTotalVM built once in
/// the constructor.
/// </summary>
internal sealed class ReportFieldSubTotalVM : ProprieteVueModeleDCBase
{
    #region Fields

    /// <summary>
    /// The field and the report are kept so they can be handed to SousTotalChangeAction whenever a
    /// modification undo step is created.
    /// </summary>
    private readonly ChampReportVM _modeleReportSelectionneVM;
    private readonly ReportVM _selectedReportVM;
    private readonly ProprieteSousTotalVM _proprieteSousTotalVM;

    private readonly string _titreFenetre;

    #endregion

    #region constructeur

    internal ReportFieldSubTotalVM(ChampReportVM modeleReportSelectionneVM, ReportVM selectedReportVM, UndoRedoManager undoRedoManager)
        : base(false, undoRedoManager, true)
    {
        this._modeleReportSelectionneVM = modeleReportSelectionneVM;
        this._selectedReportVM = selectedReportVM;

        // True only when the field's function is Graphique or GraphiqueCumule; any other function
        // gives false.
        bool isGraphique = modeleReportSelectionneVM.ObjetBinded.Fonction.IsIn(EnumFonction.Graphique, EnumFonction.GraphiqueCumule);
        // Depends on the report rather than the field: true for the Listing and ListingTcd report
        // types.
        bool isListing = selectedReportVM.SelectedTypeReportVM.IsIn(EnumTypeReportVM.Listing, EnumTypeReportVM.ListingTcd);



        var proprieteTotal = modeleReportSelectionneVM.ObjetBinded.SousTotal;
        // Built once from the field's SousTotal plus both flags, so this dialog stays tied to this
        // one field for its lifetime.
        _proprieteSousTotalVM = new ProprieteSousTotalVM(proprieteTotal, this._modeleReportSelectionneVM.ObjetBinded, isListing, selectedReportVM, isGraphique, true);
        // The translated rs_SousTotauxSurChampX pattern receives the field's Nom as its first
        // argument.
        _titreFenetre = string.Format(Traduction.rs_SousTotauxSurChampX, modeleReportSelectionneVM.ObjetBinded.Nom);

    }

    #endregion

    #region binding

    public ProprieteSousTotalVM ProprieteSousTotalVM => _proprieteSousTotalVM;
    public string TitreFenetre => _titreFenetre;
    #endregion

    #region methode

    public override UndoRedoBase CreerUndoRedoPourCreation()
    {
        // Every call throws InterneException, so only the modification undo step below can be
        // obtained from this view model.
        throw new InterneException(RessourceXaml_Builder.ERR_pk2i4m7qjm);
    }
    public override UndoRedoBase CreerUndoRedoPourModification()
    {
        // Each call builds a new SousTotalChangeAction from this view model, the field and the
        // report.
        return new SousTotalChangeAction(this, this._modeleReportSelectionneVM, this._selectedReportVM);
    }
    #endregion
}
