using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using GalroVik.FW.Helper;
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.Regles;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;
using MyTableur.FW.FW.Struct;
using MyTranslation.FW;
using App.Views;

internal sealed partial class ChampPropertiesVM
{
    /// <summary>
    /// The properties dialog of a calculated field of the report or of its complement model, opened on the field's
    /// own values; the names given by getInterdits are refused.
    /// </summary>
    internal ChampPropertiesVM(IChampCalculeModele champVM, ChampCalculed champ, ReportVM reportVm, UndoRedoManager undoRedoManager, ElementsTableur elementsTableur, Func<IEnumerable<string>> getInterdits)
        : base(false, undoRedoManager, true)
    {
        _champCalculeModele = champVM;
        _champ = champ;
        _reportVm = reportVm;
        _elementsTableur = elementsTableur;
        _getInterditFunc = getInterdits;
        Projet projet = reportVm.ObjetBinded.GetProjet();
        var container = new ContainerGenerateurIdentifiantChamp(reportVm.ObjetBinded);

        _nom = TraduisibleHelper.GetNomOriginal((INomTraduisible)champ);
        _isLibelleDynamique = champ.IsLibelleDynamique;
        _lienHypertexte = StringHelper.Remplacer(champ.LienHypertexte, ViewerVM.SeparateurIntituleValeur, Traduction.rs_ValeurAccolade, StringComparison.OrdinalIgnoreCase);
        _largeurColonne = champ.LargeurColonne?.ToString();
        _isAfficherVide = champ.IsAfficherVide;
        _isAfficherZero = champ.IsAfficherZero;
        _isActif = (champ as ChampReport)?.IsActif ?? true;
        _masqueAffichage = champ.Masque;
        _isAgregationPossible = !reportVm.IsListing || reportVm.IsPage;
        _isAgregationModifiable = champ.ChampSource == null;

        _decimaleMasques = new MyObservableCollectionSimple<NommableValeurVM<EnumMasqueDecimale>>();
        _deviseMasques = new MyObservableCollectionSimple<NommableValeurVM<EnumMasqueDevise>>();
        var categorie = ConversionMasqueAffichageHelper.ToEnumMasqueCategorie(champ.Masque, EditeurRUI.Produit);
        _decimaleMasques.AddRange(ConversionMasqueAffichageHelper.GetMasqueDecimales(categorie).Select(x => new NommableValeurVM<EnumMasqueDecimale>(x, d => d.GetStringValue(valeurParDefaut: d.ToString()))));
        _deviseMasques.AddRange(ConversionMasqueAffichageHelper.GetMasqueDevises(categorie).Select(x => new NommableValeurVM<EnumMasqueDevise>(x, d => d.GetStringValue(valeurParDefaut: d.ToString()))));

        _langues = projet?.InternationalisationProjet.GetLangues().Select(l => new LanguageVM(l.Identifiant, l.Langue, champ.GetTraduction(l.Identifiant, projet.InternationalisationProjet, null))).ToList() ?? new List<LanguageVM>();
        _isTraductionsVisible = _langues.Any();
        _isCanRecupererTradChampSource = champ.ChampSource is ChampCalculed;

        _formulePersonnalised = new FormuleLightDC(champ.LibelleCalculed, EnumFormulesAllowed.RestreindreAuxFormulesCalculees, container, projet,
            () => reportVm.ObjetBinded.GetChampsReport(true, true, true).Cast<Champ>().ToList(), (ancienne, nouvelle) => { }, false);
        _nomUnique = new NomUniqueDansOwnerPourProprietesChamp(() => Nom, getInterdits);
        _regleFormuleLibelleValide = new RegleFormuleLibelleValide(() => new TexteFormule(FormulePersonnalised.Formule, FormulePersonnalised.Langue), projet, container);
        _regleLargeurColonne = new RegleLambda(() => string.IsNullOrEmpty(LargeurColonne) || int.TryParse(LargeurColonne, out int largeur) && largeur > 0
            ? RetourAvecErreur.OperationReussie : new RetourAvecErreur(false, Traduction.rs_LargeurColonneEnPx));
        _isZoneListingVisible = champ is ChampReport && reportVm.IsListing;
        _isZoneListing = (champ as ChampReport)?.IsZoneListing ?? false;
        _nomZoneListing = (champ as ChampReport)?.NomZoneListing;
        _regleZoneListing = new RegleNomZone(() => IsZoneListing, () => NomZoneListing, elementsTableur, true, null);
        Regles.Add(_nomUnique);
        Regles.Add(_regleFormuleLibelleValide);
        Regles.Add(_regleLargeurColonne);
        Regles.Add(_regleZoneListing);

        _tousLesItems = elementsTableur.Zones.Select(z => z.CreerNommableCategorieValeur(false)).ToList();
        _zones = new ListCollectionView(_tousLesItems);
        _zones.GroupDescriptions?.Add(new PropertyGroupDescription(NommableCategorisedZoneVM.CategorieName));
        IsChargementZoneEnCours = elementsTableur.IsChargement;
        elementsTableur.EtatChargementChanged += ElementsTableur_EtatChargementChanged;

        SelectedQualification = CollectionProprieteChamp.QualificationChamp.FirstOrDefault(q => q.Item == champ.Qualification) ?? CollectionProprieteChamp.QualificationChamp.First();
    }

    /// <summary>
    /// The dialog's title names the field.
    /// </summary>
    internal string Titre() => Nom;

    private void ElementsTableur_EtatChargementChanged(object sender, bool isChargementEnCours) => IsChargementZoneEnCours = isChargementEnCours;

    /// <summary>
    /// The dialog no longer follows the workbook once closed.
    /// </summary>
    private void OnFermerInteractionControls() => _elementsTableur.EtatChargementChanged -= ElementsTableur_EtatChargementChanged;

    /// <summary>
    /// Each language takes the translation of the source field that the field stands on.
    /// </summary>
    private void ExecuteRecupererTradChampSourceCommand()
    {
        Dictionary<string, string> traductions = ((ChampCalculed)_champ.ChampSource).GetTraductions();
        foreach (LanguageVM langue in Langues)
        {
            if (traductions.TryGetValue(langue.IdLangue, out string traduction))
                langue.Traduction = traduction;
        }
    }
}
