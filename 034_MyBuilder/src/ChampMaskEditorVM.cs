/*
 * A view model for one step of a local-source wizard that edits the display mask, qualification
 * and type of the fields picked in the destination field selector. Getters read the selection in
 * two ways. SelectedChamp covers exactly one item, and IsSelectionNeContientQueChamp covers a
 * non-empty selection made only of local fields. Setters write back to that selection and then
 * raise change notifications, using names cached in static fields. Each mask setter reads the two
 * mask parts it is not changing and passes all three to AppliquerMasque, so the others are kept.
 * Commands are built on first use, and moving to the preview step rebuilds the spreadsheet
 * elements.
 */
using System;
using System.Linq;
using System.Windows.Input;
using MyBuilder.BI.BI.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.RUI.Commun.Regle;
using MyKernel.RUI.Helper;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;
using MyTableur.FW.FW.Struct;

internal sealed partial class ChampMaskEditorVM : AssistantSourceLocaleDC, INomUniqueDansListeOwner
{
    private readonly WorkerManager m_worker;
    private readonly ManagerProjetBuilder m_managerProjetBuilder;
    private readonly SourceLocale m_sourceLocale;
    /// <summary>
    /// Null until the wizard first reaches the preview step. After that it is replaced on each pass
    /// through that step.
    /// </summary>
    private ElementsTableur? m_elementsTableur;

    #region INomUniqueDansListeOwner
    public NomUniqueDansListe NomUnique { get; }

    /// <summary>
    /// The notification name is worked out once per type from a lambda over the property, not from
    /// a string literal, so it follows a rename of the property.
    /// </summary>
    private static readonly string NomSelectedChamp = ReflexionHelper<ChampMaskEditorVM>.GetNomMembreAvecAjout((o) => o.SelectedChamp);

    /// <summary>
    /// Returns null for an empty selection or for two or more items, even when they are all fields.
    /// Only a single selected item is returned.
    /// </summary>
    public ChampBaseLocalBaseVM? SelectedChamp
    {
        get
        {
            if (this._SelecteurChampsDestination.SelectedItems.Count == 1)
                return this._SelecteurChampsDestination.SelectedItems[0];
            else
                return null;
        }
    }
    #endregion

    #region Others
    private IElementBringIntoView? m_ElementIntoView = default;
    private static readonly string NomElementIntoView = ReflexionHelper<ChampMaskEditorVM>.GetNomMembreAvecAjout((o) => o.ElementIntoView);
    public IElementBringIntoView? ElementIntoView
    {
        // The private setter raises the notification on every assignment, including when the new
        // value equals the old one.
        get => this.m_ElementIntoView; private set
        {
            this.m_ElementIntoView = value;
            this.OnPropertyChanged(ChampMaskEditorVM.NomElementIntoView);
        }
    }
    #endregion

    #region Masque affichage
    private static readonly string NomCategorieMasque = ReflexionHelper<ChampMaskEditorVM>.GetNomMembreAvecAjout((o) => o.CategorieMasque);

    public NommableValeurVM<EnumMasqueCategorie>? CategorieMasque
    {
        get
        {
            // With no mask on the selected field there is no category to show, so the view gets
            // null.
            if (this.GetMasqueChampSelectionne() == null)
                return null;
            return CollectionProprieteChamp.CategoriesMasquesAffichage.FirstOrDefault((item) => item.Valeur == this.MasqueSelectionneCategorie);
        }
        set
        {
            // A null value applies nothing, but the notification is still raised so the view reads
            // the current category back.
            if (value != null)
            {
                MasqueAffichage? masque = this.GetMasqueChampSelectionne();
                // When the field has no mask, both the decimal and the currency parts are null.
                // AppliquerMasque then receives only the new category.
                EnumMasqueDecimale? decimale = masque == null ? null : ConversionMasqueAffichageHelper.ToEnumMasqueDecimale(masque.TypeMasque);
                EnumMasqueDevise? devise = masque == null ? null : ConversionMasqueAffichageHelper.ToEnumMasqueDevise(masque.TypeMasque);
                this.AppliquerMasque(value.Valeur, decimale, devise);
            }

            this.OnPropertyChanged(ChampMaskEditorVM.NomCategorieMasque);
        }
    }

    private readonly MyObservableCollectionSimple<NommableValeurVM<EnumMasqueDecimale>> m_decimaleMasques;
    public MyObservableCollectionSimple<NommableValeurVM<EnumMasqueDecimale>> DecimaleMasques => this.m_decimaleMasques;

    private static readonly string NomDecimaleMasque = ReflexionHelper<ChampMaskEditorVM>.GetNomMembreAvecAjout((o) => o.DecimaleMasque);

    public NommableValeurVM<EnumMasqueDecimale>? DecimaleMasque
    {
        // Unlike CategorieMasque, this getter does not check that a mask exists first. It only
        // matches MasqueSelectionneDecimale in this instance's decimal list.
        get => this.DecimaleMasques.FirstOrDefault((item) => item.Valeur == this.MasqueSelectionneDecimale);
        set
        {
            if (value != null)
            {
                // The category is derived from the current mask, which may be null, and the
                // editor's product. The currency also comes from the current mask, and only the
                // decimal part takes the new value.
                EnumMasqueCategorie mask = ConversionMasqueAffichageHelper.ToEnumMasqueCategorie(this.GetMasqueChampSelectionne(), MyKernel.RUI.Commun.EditeurRUI.Produit);
                MasqueAffichage? masque = this.GetMasqueChampSelectionne();
                EnumMasqueDevise? devise = masque == null ? null : ConversionMasqueAffichageHelper.ToEnumMasqueDevise(masque.TypeMasque);
                this.AppliquerMasque(mask, value.Valeur, devise);
            }
            this.OnPropertyChanged(ChampMaskEditorVM.NomDecimaleMasque);
        }
    }

    private readonly MyObservableCollectionSimple<NommableValeurVM<EnumMasqueDevise>> m_deviseMasques;
    public MyObservableCollectionSimple<NommableValeurVM<EnumMasqueDevise>> DeviseMasques => this.m_deviseMasques;

    private static readonly string NomDeviseMasque = ReflexionHelper<ChampMaskEditorVM>.GetNomMembreAvecAjout((o) => o.DeviseMasque);

    public NommableValeurVM<EnumMasqueDevise>? DeviseMasque
    {
        get => this.DeviseMasques.FirstOrDefault((item) => item.Valeur == this.MasqueSelectionneDevise);
        set
        {
            if (value != null)
            {
                // This mirrors the decimal setter: the category and decimal come from the current
                // mask, and only the currency takes the new value.
                EnumMasqueCategorie mask = ConversionMasqueAffichageHelper.ToEnumMasqueCategorie(this.GetMasqueChampSelectionne(), MyKernel.RUI.Commun.EditeurRUI.Produit);
                MasqueAffichage? masque = this.GetMasqueChampSelectionne();
                EnumMasqueDecimale? decimale = masque == null ? null : ConversionMasqueAffichageHelper.ToEnumMasqueDecimale(masque.TypeMasque);
                this.AppliquerMasque(mask, decimale, value.Valeur);
            }
            this.OnPropertyChanged(ChampMaskEditorVM.NomDeviseMasque);
        }
    }

    private static readonly string NomIsMasquePersonnalisedVisible = ReflexionHelper<ChampMaskEditorVM>.GetNomMembreAvecAjout((o) => o.IsMasquePersonnalisedVisible);

    /// <summary>
    /// A null category gives false, so the custom-mask area stays hidden when the selected field
    /// has no mask.
    /// </summary>
    public bool IsMasquePersonnalisedVisible => this.CategorieMasque?.Valeur == EnumMasqueCategorie.Personnalised;

    private static readonly string NomMasquePersonnalised = ReflexionHelper<ChampMaskEditorVM>.GetNomMembreAvecAjout((o) => o.MasquePersonnalised);

    public MasqueAffichageReadOnlyVM? MasquePersonnalised
    {
        // The entry is found by comparing each item's ObjetBinded with
        // MasqueSelectionnePersonnalised using ==. Null is returned when nothing matches.
        get => CollectionProprieteChamp.MasquesAffichagePersonnalised.FirstOrDefault((item) => item.ObjetBinded == this.MasqueSelectionnePersonnalised);
        set
        {
            if (value != null)
                this.SelectionnerMasquePersonnalised(value.ObjetBinded);
            this.OnPropertyChanged(ChampMaskEditorVM.NomMasquePersonnalised);
        }
    }

    #endregion
    #region Qualification
    private static readonly string NomIsSelectionNeContientQueChamp = ReflexionHelper<ChampMaskEditorVM>.GetNomMembreAvecAjout((o) => o.IsSelectionNeContientQueChamp);

    public bool IsSelectionNeContientQueChamp
    {
        get
        {
            // The count check matters because All returns true on an empty sequence. Without it,
            // an empty selection would count as fields only.
            if (this._SelecteurChampsDestination.SelectedItems.Count > 0)
                return this._SelecteurChampsDestination.SelectedItems.All((item) => item is ChampLocalVM);
            else
                return false;
        }
    }

    private static readonly string NomQualificationSelected = ReflexionHelper<ChampMaskEditorVM>.GetNomMembreAvecAjout((o) => o.QualificationSelected);

    public ItemListeVM<EnumQualification>? QualificationSelected
    {
        get
        {
            // For a single local field, its own qualification is shown. For several local fields,
            // Quantitative is shown whatever values they hold.
            if (this.SelectedChamp is ChampLocalVM champLocal)
            {
                return CollectionProprieteChamp.QualificationChamp.FirstOrDefault((item) => item.Item == champLocal.Qualification);
            }
            else if (this.IsSelectionNeContientQueChamp)
            {
                return CollectionProprieteChamp.QualificationChamp.FirstOrDefault((item) => item.Item == EnumQualification.Quantitative);
            }
            else
                return null;
        }
        set
        {
            if (value != null)
            {
                // With one local field selected, both branches run. The first sets that field,
                // then the second finds nothing left to change and raises the notification a
                // second time.
                if (this.SelectedChamp is ChampLocalVM champLocal)
                {
                    champLocal.Qualification = value.Item;
                    this.OnPropertyChanged(ChampMaskEditorVM.NomQualificationSelected);
                }

                if (this.IsSelectionNeContientQueChamp)
                {
                    // Fields that already have the chosen qualification are filtered out, so only
                    // the differing ones are assigned.
                    foreach (var item in this._SelecteurChampsDestination.SelectedItems.OfType<ChampLocalVM>().Where((champ) => champ.Qualification != value.Item))
                    {
                        item.Qualification = value.Item;
                    }

                    this.OnPropertyChanged(ChampMaskEditorVM.NomQualificationSelected);
                }
            }
        }
    }
    #endregion
    #region TypeChamp
    private static readonly string NomTypeChampSelected = ReflexionHelper<ChampMaskEditorVM>.GetNomMembreAvecAjout((o) => o.TypeChampSelected);

    public ItemListeVM<EnumTypeComposeChampVM>? TypeChampSelected
    {
        get
        {
            // When the selection holds several local fields, this getter reports the text type
            // instead of reading any field's type.
            if (this.SelectedChamp is ChampLocalVM champLocal)
            {
                return CollectionProprieteChamp.TypeComposeChamp.FirstOrDefault((item) => item.Item == champLocal.Type);
            }
            if (this.IsSelectionNeContientQueChamp)
            {
                return CollectionProprieteChamp.TypeComposeChamp.FirstOrDefault((item) => item.Item == EnumTypeComposeChampVM.Texte);
            }
            return null;
        }
        set
        {
            if (value != null)
            {
                EnumTypeComposeChampVM type = value.Item;

                if (this.SelectedChamp is ChampLocalVM champLocal)
                {
                    if (type != champLocal.Type)
                    {
                        // The field's formula is converted to the new type before the type itself
                        // changes. On failure, the error is shown and the setter returns, leaving
                        // the type and the view unchanged.
                        RetourAvecErreur retourChangementFormule = ConvertisseurFormuleVM.ChangerFormuleEnFonctionType(champLocal, TypeComposeChampVMHelper.ConvertTypeToBI(type), this._ModeleFichier, EnumTypeExecution.Formulaire);
                        if (!retourChangementFormule.IsOperationReussie)
                        {
                            Prompt.ShowRetourAvecErreur(retourChangementFormule, string.Empty);
                            return;
                        }
                        champLocal.Type = type;
                        this.OnPropertyChanged(ChampMaskEditorVM.NomTypeChampSelected);
                    }
                }

                // For a single selected field, this loop meets that field already updated and
                // skips it. With several fields, the first failed conversion stops the loop. For
                // example, with three fields where the second fails, the first keeps its new type
                // and the other two keep their old ones.
                if (this.IsSelectionNeContientQueChamp)
                {
                    foreach (var item in this._SelecteurChampsDestination.SelectedItems.OfType<ChampLocalVM>())
                    {
                        if (type != item.Type)
                        {
                            RetourAvecErreur retourChangementFormule = ConvertisseurFormuleVM.ChangerFormuleEnFonctionType(item, TypeComposeChampVMHelper.ConvertTypeToBI(type), this._ModeleFichier, EnumTypeExecution.Formulaire);
                            if (!retourChangementFormule.IsOperationReussie)
                            {
                                Prompt.ShowRetourAvecErreur(retourChangementFormule, string.Empty);
                                return;
                            }

                            item.Type = type;
                            // The notification is raised once for each field that changes, not
                            // once after the loop.
                            this.OnPropertyChanged(ChampMaskEditorVM.NomTypeChampSelected);
                        }

                    }
                }
            }
        }
    }
    #endregion

    #region Commands
    private ICommand? m_creerNouveauChampCommand;
    public ICommand CreerNouveauChampCommand
    {
        // The command is created on the first read and that same instance is reused after that.
        get => this.m_creerNouveauChampCommand ??= new DelegateCommand(this.CreerNouveauChampExecute);
    }

    private ICommand? m_supprimerCommand;
    public ICommand SupprimerChampSourceCommand
    {
        // The execute and can-execute handlers receive the command parameter typed as
        // ChampBaseLocalBaseVM.
        get => this.m_supprimerCommand ??= new DelegateCommand<ChampBaseLocalBaseVM>(this.SupprimerChampSourceExecute, this.SupprimerChampSourceCanExecute, false);
    }

    private ICommand? m_ajouterWhereCommand;
    public ICommand ChampCalculedCommand
    {
        // This property is backed by m_ajouterWhereCommand and by the AjouterWhere execute and
        // can-execute pair.
        get => this.m_ajouterWhereCommand ??= new DelegateCommand(this.AjouterWhereExecute, this.AjouterWhereCanExecute);
    }

    private ICommand? m_creerNouveauGroupeCommand;
    public ICommand CreerNouveauGroupeCommand
    {
        get => this.m_creerNouveauGroupeCommand ??= new DelegateCommand(this.CreerNouveauGroupeExecute);
    }

    private ICommand? m_renommerCommand;
    public ICommand RenommerCommand
    {
        get => this.m_renommerCommand ??= new DelegateCommand(this.RenommerExecute, this.RenommerCanExecute);
    }

    private ICommand? m_voirValeurChampCommand;
    public ICommand VoirValeursChampCommand
    {
        get => this.m_voirValeurChampCommand ??= new DelegateCommand(this.VoirValeursChampExecute, this.VoirValeursChampCanExecute);
    }
    #endregion

    /// <summary>
    /// The base step logic runs first. The step check below reads EtapeConfiguration as it stands
    /// after that call.
    /// </summary>
    protected override void EtapeSuivanteExecute()
    {
        base.EtapeSuivanteExecute();

        // The spreadsheet elements are rebuilt each time the wizard moves to the preview, where the
        // header is set, so they follow the current configuration.
        if (this.EtapeConfiguration == EnumEtapeConfigurationFichier.ApercuFichier)
        {
            // A spreadsheet takes its zones from each sheet of its configuration; every other
            // structure uses the shared empty set.
            if (this._ModeleFichier.Configuration.TypeStructure == MyKernel.BI.BI.Classe.EnumStructure.Excel)
            {
                // A new instance is created on each pass, so zones from an earlier pass are not
                // carried over into this one.
                this.m_elementsTableur = new ElementsTableur(string.Empty, true);
                // Each sheet's and range's zone is added.
                this.m_elementsTableur.Zones.AddRange(((ConfigurationExcelVM)this.ConfigurationVM).FeuillesEtZones.Select((item) => item.Valeur));
            }
            else
                this.m_elementsTableur = ElementsTableur.Vide;
        }
    }
}
