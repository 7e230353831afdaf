/*
 * Wraps a chart-properties model object so the UI can bind to it, with most edits going through
 * the undo/redo manager. Each XxxUndoRedo property reads straight from the model. Its setter
 * builds a ChangerPropriete step holding a private Set method, the current value and the new
 * value, and passes it to AjouterEtDo. Each Set method writes the model and raises the matching
 * change notification. The target value also has a text buffer and a lambda rule
 * (ValiderValeurCible), so invalid typing never reaches the model. The owner must call
 * OnTypeReportChanged whenever the report type changes, because that type decides the label
 * display choices and the allowed target range.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.VueModele.MyEnum;
using MyBuilder.RUI.VueModele.Regles;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.Theme.Nuancier;
using VelmeRex.BI.Interface.Theme;
using VelmeRex.BI.MyEnum;
using MyCore.FW.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace MyPage.RUI.VueModele;

/// <summary>
/// View model for one chart-properties object. It holds child view models for the legend position,
/// both axis scales and the target colour palette, and builds them all in the constructor.
/// </summary>
public sealed class ProprieteGraphiqueCenterVM : VueModeleBase<ProprieteGraphiqueCenter>
{
    private readonly IThemeDashboard themeDashboard;
    private readonly UndoRedoManager undoRedoManager;
    #region Regle
    /// <summary>
    /// Current report type. ValiderValeurCible reads it to decide whether the target must lie
    /// between 0 and 1. Only OnTypeReportChanged updates it after construction.
    /// </summary>
    private EnumTypeReportVM typeReport;
    /// <summary>
    /// Required-fields rule passed in by the owner. It is attached only to the undo step for the
    /// secondary-axis line flag.
    /// </summary>
    private readonly RegleReportChampsNecessaires requiredFieldsRule;
    #endregion

    private PositionLegendeVM positionLegende;
    private readonly EchelleAxeGraphiqueVM echellePrincipale;
    private readonly EchelleAxeGraphiqueVM echelleSecondaire;
    private readonly NuancierVM nuancierCible;
    /// <summary>
    /// Lambda rule wrapping ValiderValeurCible. Every change to the target text, the target value
    /// or the show-target flag calls Verifier on it so the UI error state stays current.
    /// </summary>
    private readonly RegleBase regleCible;

    internal ProprieteGraphiqueCenterVM(ProprieteGraphiqueCenter bindedObject,
                                        IThemeDashboard theme,
                                        UndoRedoManager undoRedoManager,
                                        EnumTypeReportVM typeReport,
                                        RegleReportChampsNecessaires regleReportChampsNecessaires)
        : base(bindedObject)
    {
        themeDashboard = theme;
        this.undoRedoManager = undoRedoManager;
        this.typeReport = typeReport;
        requiredFieldsRule = regleReportChampsNecessaires;
        // The third argument is false only when the chart type is CourbeEmpile or CourbeEmpile100,
        // and the secondary scale always gets true. The chart type is read once here, so later
        // chart-type changes do not reach this argument.
        echellePrincipale = new EchelleAxeGraphiqueVM(ObjetBinded.EchelleAxePrincipal, undoRedoManager, !bindedObject.TypeGraphique.IsIn(EnumTypeGraphiqueCenter.CourbeEmpile, EnumTypeGraphiqueCenter.CourbeEmpile100));
        echelleSecondaire = new EchelleAxeGraphiqueVM(ObjetBinded.EchelleAxeSecondaire, undoRedoManager, true);
        // The label display list depends on the report type: four entries normally, five for
        // Pyramide. The orientation and long-text lists below take every enum value and are never
        // rebuilt.
        affichagesLabels = new MyObservableNommableValeurCollection<EnumAffichageLabelsAxeGraphique>(GetAffichagesLabelsPourType(typeReport).ToList(), static x => x.GetLibelle());
        orientationsLabels = new MyObservableNommableValeurCollection<EnumOrientationLabelsAxeGraphique>(GalroVik.FW.Helper.EnumHelper.GetValeurs<EnumOrientationLabelsAxeGraphique>().ToList(), static x => x.GetLibelle());
        textesLongsLabels = new MyObservableNommableValeurCollection<EnumTexteLongLabelsAxeGraphique>(GalroVik.FW.Helper.EnumHelper.GetValeurs<EnumTexteLongLabelsAxeGraphique>().ToList(), static x => x.GetLibelle());

        var nuancier = new NuancierValeurCible(theme);
        // The palette edits the model's ValeurCibleCouleur and shares the same undo/redo manager,
        // so colour changes go on the same undo stack as the other edits here.
        nuancierCible = new NuancierVM(bindedObject.ValeurCibleCouleur, nuancier, Traduction.rs_ModificationCouleurValeurCIble, undoRedoManager, new SelecteurUnique<CouleurNuancierVM>(ConfigStore.zt(1897961177)), null);

        // The rule must be assigned before Verifier runs. ValiderValeurCible reads typeReport and
        // the model, and both are already set by this point.
        regleCible = new RegleLambda(ValiderValeurCible);
        // Validates the loaded target once so that a stored value outside the allowed range shows
        // as an error as soon as the panel opens.
        RegleValeurCible.Verifier();

        PositionLegende = new PositionLegendeVM(ObjetBinded, undoRedoManager);
    }

    /// <summary>
    /// Plain property with no undo step and no change notification. Only the constructor assigns it
    /// in this class.
    /// </summary>
    public PositionLegendeVM PositionLegende
    {
        get => positionLegende;
        set => positionLegende = value;
    }
    public EchelleAxeGraphiqueVM EchelleAxePrincipal => echellePrincipale;
    public EchelleAxeGraphiqueVM EchelleAxeSecondaire => echelleSecondaire;

    public NuancierVM NuancierValeurCible => nuancierCible;
    public RegleBase RegleValeurCible => regleCible;
    public bool IsGraphiqueCombined => ObjetBinded.IsGraphiqueCombined;

    /// <summary>
    /// Called by the owner when the report type changes. It re-announces IsGraphiqueCombined,
    /// rebuilds the label display list if needed and then revalidates the target.
    /// </summary>
    internal void OnTypeReportChanged(EnumTypeReportVM value)
    {
        OnPropertyChanged(graphiqueCombinedName);
        RefreshAffichagesLabels(value);
        // The field must be updated before Verifier, because ValiderValeurCible reads typeReport
        // to decide whether the 0 to 1 range applies. RefreshAffichagesLabels takes the new type
        // as a parameter, so it does not depend on this order.
        typeReport = value;
        RegleValeurCible.Verifier();
    }

    internal bool GetGraphiqueCombinedCourbeAxeSecondaire() => ObjetBinded.IsGraphiqueCombinedCourbeAxeSecondaire;
    /// <summary>
    /// A combined chart whose line goes on the secondary axis needs at least one line shown.
    /// </summary>
    internal bool CourbeAuMoins1CourbeDoitEtreAffiche() => GetGraphiqueCombinedCourbeAxeSecondaire();
    /// <summary>
    /// Called directly by ChangerPropriete for both do and undo, so it only writes the model and
    /// notifies, without creating another step.
    /// </summary>
    internal void SetGraphiqueCombinedCourbeAxeSecondaire(bool value)
    {
        ObjetBinded.IsGraphiqueCombinedCourbeAxeSecondaire = value;
        OnPropertyChanged(courbeAxeSecondaireName);
    }

    public bool IsGraphiqueCombinedCourbeAxeSecondaireUndoRedo
    {
        get => GetGraphiqueCombinedCourbeAxeSecondaire();
        set
        {
            // The step records the flag's current value as its undo value.
            var regle = new ChangerPropriete<ProprieteGraphiqueCenterVM, bool>(this, static (x, y) => x.SetGraphiqueCombinedCourbeAxeSecondaire(y), GetGraphiqueCombinedCourbeAxeSecondaire(), value, Traduction.rs_AxeSecondairePourCourbe);
            ((UndoRedoBase)regle).AjouterRegle(requiredFieldsRule);
            undoRedoManager.AjouterEtDo(regle);
        }
    }

    private bool GetAfficherCible() => ObjetBinded.IsAfficherCible;
    /// <summary>
    /// Hiding the target makes ValiderValeurCible pass whatever the text holds, and showing it
    /// checks the text again. That is why the rule is rechecked here before notifying.
    /// </summary>
    private void SetAfficherCible(bool value)
    {
        ObjetBinded.IsAfficherCible = value;
        RegleValeurCible.Verifier();
        OnPropertyChanged(afficherCibleName);
    }

    public bool IsAfficherCibleUndoRedo
    {
        get => GetAfficherCible();
        set
        {
            var undoRedo = new ChangerPropriete<ProprieteGraphiqueCenterVM, bool>(this, static (x, y) => x.SetAfficherCible(y), GetAfficherCible(), value, Traduction.rs_AfficherValeurCible);
            undoRedoManager.AjouterEtDo(undoRedo);
        }
    }

    /// <summary>
    /// Creates an undo step from the model's current target to the parsed value. It is only called
    /// from ValeurCibleAffichee once the rule passes.
    /// </summary>
    private void SetValeurCible(double value)
    {
        var undoRedo = new ChangerPropriete<ProprieteGraphiqueCenterVM, double>(this, static (x, y) => x.AppliquerValeurCible(y), ObjetBinded.ValeurCible, value, Traduction.rs_ValeurCible, true);
        undoRedoManager.AjouterEtDo(undoRedo);
    }

    /// <summary>
    /// Clears the text buffer so that the getter shows the model value formatted in the current
    /// culture. This matters on undo and redo, where the stored number must replace any leftover
    /// typed text.
    /// </summary>
    private void AppliquerValeurCible(double value)
    {
        ObjetBinded.ValeurCible = value;
        valeurCibleText = null;
        RegleValeurCible.Verifier();
        OnPropertyChanged(valeurCibleAfficheeName);
    }

    /// <summary>
    /// Raw text the user typed for the target, or null when the display should follow the model
    /// value.
    /// </summary>
    private string valeurCibleText;
    public string ValeurCibleAffichee
    {
        // If text is pending, it is returned as typed, even when it is invalid. Otherwise the
        // model number is formatted in the current culture.
        get => valeurCibleText ?? ObjetBinded.ValeurCible.ToString(CultureInfo.CurrentCulture);
        set
        {
            // The buffer is set first because the Verifier call below validates
            // ValeurCibleAffichee, which now returns this new text.
            valeurCibleText = value;
            RegleValeurCible.Verifier();
            // The model and the undo stack are only touched when the rule passes, so an invalid
            // entry never creates an undo step. When the target is hidden the rule always passes,
            // so any parsable text is committed. Text that cannot be parsed is kept but not
            // committed.
            if (RegleValeurCible.IsRespected && double.TryParse(value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out var valeurSaisie))
                SetValeurCible(valeurSaisie);
            // AppliquerValeurCible has just cleared the buffer, so it is restored here. The field
            // then keeps the user's exact text: for example, in a culture with a comma decimal
            // separator, "0,50" stays "0,50" instead of becoming "0,5".
            valeurCibleText = value;
            OnPropertyChanged(valeurCibleAfficheeName);
        }
    }

    private bool GetEtiquetteFixe() => ObjetBinded.IsEtiquetteFixe;
    private void SetEtiquetteFixe(bool value)
    {
        ObjetBinded.IsEtiquetteFixe = value;
        OnPropertyChanged(etiquetteFixeName);
    }

    public bool IsEtiquetteFixeUndoRedo
    {
        get => GetEtiquetteFixe();
        set
        {
            var undoRedo = new ChangerPropriete<ProprieteGraphiqueCenterVM, bool>(this, static (x, y) => x.SetEtiquetteFixe(y), GetEtiquetteFixe(), value, Traduction.rs_EtiquettesFixes);
            undoRedoManager.AjouterEtDo(undoRedo);
        }
    }

    private bool GetEtiquettePourcentage() => ObjetBinded.IsEtiquetteAfficherPourcentage;
    private void SetEtiquettePourcentage(bool value)
    {
        ObjetBinded.IsEtiquetteAfficherPourcentage = value;
        OnPropertyChanged(etiquettePourcentageName);
    }

    public bool IsEtiquetteAfficherPourcentageUndoRedo
    {
        get => GetEtiquettePourcentage();
        set
        {
            // The undo label is two translated texts joined by a separator read from ConfigStore.
            var undoRedo = new ChangerPropriete<ProprieteGraphiqueCenterVM, bool>(this, static (x, y) => x.SetEtiquettePourcentage(y), GetEtiquettePourcentage(), value, Traduction.rs_Etiquettes + ConfigStore.zt(1897961212) + Traduction.rs_AfficherPourcentages);
            undoRedoManager.AjouterEtDo(undoRedo);
        }
    }

    private bool GetInfoBulleAfficherLibelleValeur() => ObjetBinded.IsInfoBulleAfficherLibelleValeur;
    private void SetInfoBulleAfficherLibelleValeur(bool value)
    {
        ObjetBinded.IsInfoBulleAfficherLibelleValeur = value;
        OnPropertyChanged(infoBulleLibelleName);
    }

    public bool IsInfoBulleAfficherLibelleValeurUndoRedo
    {
        get => GetInfoBulleAfficherLibelleValeur();
        set
        {
            var undoRedo = new ChangerPropriete<ProprieteGraphiqueCenterVM, bool>(this, static (x, y) => x.SetInfoBulleAfficherLibelleValeur(y), GetInfoBulleAfficherLibelleValeur(), value, Traduction.rs_Infobulles + ConfigStore.zt(1897961212) + Traduction.rs_AfficherLibelleValeurs);
            undoRedoManager.AjouterEtDo(undoRedo);
        }
    }
    private bool GetInfoBulleAfficherValeur() => ObjetBinded.IsInfoBulleAfficherValeur;
    private void SetInfoBulleAfficherValeur(bool value)
    {
        ObjetBinded.IsInfoBulleAfficherValeur = value;
        OnPropertyChanged(infoBulleValeurName);
    }

    public bool IsInfoBulleAfficherValeurUndoRedo
    {
        get => GetInfoBulleAfficherValeur();
        set
        {
            var undoRedo = new ChangerPropriete<ProprieteGraphiqueCenterVM, bool>(this, static (x, y) => x.SetInfoBulleAfficherValeur(y), GetInfoBulleAfficherValeur(), value, Traduction.rs_Infobulles + ConfigStore.zt(1897961212) + Traduction.rs_AfficherValeurs);
            undoRedoManager.AjouterEtDo(undoRedo);
        }
    }

    private bool GetInfoBulleAfficherPourcentage() => ObjetBinded.IsInfoBulleAfficherPourcentage;
    private void SetInfoBulleAfficherPourcentage(bool value)
    {
        ObjetBinded.IsInfoBulleAfficherPourcentage = value;
        OnPropertyChanged(infoBullePourcentageName);
    }

    public bool IsInfoBulleAfficherPourcentageUndoRedo
    {
        get => GetInfoBulleAfficherPourcentage();
        set
        {
            var undoRedo = new ChangerPropriete<ProprieteGraphiqueCenterVM, bool>(this, static (x, y) => x.SetInfoBulleAfficherPourcentage(y), GetInfoBulleAfficherPourcentage(), value, Traduction.rs_Infobulles + ConfigStore.zt(1897961212) + Traduction.rs_AfficherPourcentages);
            undoRedoManager.AjouterEtDo(undoRedo);
        }
    }

    private bool GetAfficherLibelleOrdonnees() => ObjetBinded.IsAfficherLibelleOrdonnees;
    private void SetAfficherLibelleOrdonnees(bool value)
    {
        ObjetBinded.IsAfficherLibelleOrdonnees = value;
        OnPropertyChanged(libelleOrdonneesName);
    }

    public bool IsAfficherLibelleOrdonneesUndoRedo
    {
        get => GetAfficherLibelleOrdonnees();
        set
        {
            var undoRedo = new ChangerPropriete<ProprieteGraphiqueCenterVM, bool>(this, static (x, y) => x.SetAfficherLibelleOrdonnees(y), GetAfficherLibelleOrdonnees(), value, Traduction.rs_Infobulles + ConfigStore.zt(1897961212) + Traduction.rs_AfficherPourcentages);
            undoRedoManager.AjouterEtDo(undoRedo);
        }
    }

    private bool GetAfficherPoints() => ObjetBinded.IsAfficherPoints;
    private void SetAfficherPoints(bool value)
    {
        ObjetBinded.IsAfficherPoints = value;
        OnPropertyChanged(afficherPointsName);
    }

    public bool IsAfficherPointsUndoRedo
    {
        get => GetAfficherPoints();
        set
        {
            var undoRedo = new ChangerPropriete<ProprieteGraphiqueCenterVM, bool>(this, static (x, y) => x.SetAfficherPoints(y), GetAfficherPoints(), value, Traduction.rs_Infobulles + ConfigStore.zt(1897961212) + Traduction.rs_AfficherPourcentages);
            undoRedoManager.AjouterEtDo(undoRedo);
        }
    }

    #region AffichageLabels
    private readonly MyObservableNommableValeurCollection<EnumAffichageLabelsAxeGraphique> affichagesLabels;
    public MyObservableNommableValeurCollection<EnumAffichageLabelsAxeGraphique> AffichagesLabelsAxeGraphique => affichagesLabels;
    /// <summary>
    /// Yields NonAffiched, ValeursOrdonnees and Valeurs, then ValeurAbsolue only for Pyramide, and
    /// finally Personnalised. That gives four entries normally and five for Pyramide.
    /// </summary>
    private IEnumerable<EnumAffichageLabelsAxeGraphique> GetAffichagesLabelsPourType(EnumTypeReportVM value)
    {
        yield return EnumAffichageLabelsAxeGraphique.NonAffiched;
        yield return EnumAffichageLabelsAxeGraphique.ValeursOrdonnees;
        yield return EnumAffichageLabelsAxeGraphique.Valeurs;
        if (value == EnumTypeReportVM.Pyramide)
            yield return EnumAffichageLabelsAxeGraphique.ValeurAbsolue;
        yield return EnumAffichageLabelsAxeGraphique.Personnalised;
    }
    private void RefreshAffichagesLabels(EnumTypeReportVM typeReport)
    {
        // Only the Pyramide entry makes the lists differ, so comparing counts is enough. Switching
        // into or out of Pyramide (4 versus 5 entries) rebuilds the list, while a switch between
        // two other types leaves it unchanged.
        if (GetAffichagesLabelsPourType(typeReport).Count() != AffichagesLabelsAxeGraphique.Count)
        {
            AffichagesLabelsAxeGraphique.Clear();
            AffichagesLabelsAxeGraphique.AddRange(GetAffichagesLabelsPourType(typeReport).Select(static x => new NommableValeurVM<EnumAffichageLabelsAxeGraphique>(x, static y => y.GetLibelle())));
            // After a rebuild the selected entry must be looked up again in the new items. If the
            // model holds ValeurAbsolue and the type is no longer Pyramide, the selection getter
            // then finds no match and returns null.
            NotifyLabelsChanged();
        }
    }

    internal EnumAffichageLabelsAxeGraphique GetAffichageLabelsAxeGraphique() => ObjetBinded.AffichageLabelsAxeGraphique;
    /// <summary>
    /// Called by ChangerPropriete for do and undo. It also re-announces
    /// IsAffichageLabelsPersonnalised, since choosing or leaving Personnalised changes it.
    /// </summary>
    internal void SetAffichageLabelsAxeGraphique(EnumAffichageLabelsAxeGraphique value)
    {
        ObjetBinded.AffichageLabelsAxeGraphique = value;
        NotifyLabelsChanged();
    }
    private void NotifyLabelsChanged()
    {
        OnPropertyChanged(affichageLabelsUndoRedoName);
        OnPropertyChanged(affichageLabelsPersonnaliseName);
    }

    /// <summary>
    /// True only when the model's label display is Personnalised.
    /// </summary>
    public bool IsAffichageLabelsPersonnalised => GetAffichageLabelsAxeGraphique() == EnumAffichageLabelsAxeGraphique.Personnalised;

    public NommableValeurVM<EnumAffichageLabelsAxeGraphique> AffichageLabelsAxeGraphiqueUndoRedo
    {
        // Finds the list entry whose value equals the model's value, so the binding gets an item
        // from the current list. Returns null when no entry matches.
        get => AffichagesLabelsAxeGraphique.FirstOrDefault(MatchesAffichageLabels);
        set
        {
            // A null selection is ignored, so no undo step ever records a null value.
            if (value is not null)
            {
                // The step stores enum values rather than list items, so undo still works after
                // the list has been rebuilt with new item objects.
                var undoRedo = new ChangerPropriete<ProprieteGraphiqueCenterVM, EnumAffichageLabelsAxeGraphique>(this, static (x, y) => x.SetAffichageLabelsAxeGraphique(y), GetAffichageLabelsAxeGraphique(), value.Valeur, Traduction.rs_AffichageDesLibelles);
                undoRedoManager.AjouterEtDo(undoRedo);
            }
        }
    }

    #endregion

    #region OrientationLabels
    private readonly MyObservableNommableValeurCollection<EnumOrientationLabelsAxeGraphique> orientationsLabels;
    public MyObservableNommableValeurCollection<EnumOrientationLabelsAxeGraphique> OrientationsLabelsAxeGraphique => orientationsLabels;
    /// <summary>
    /// Returns the orientation list item whose value equals the model's orientation, or null if
    /// none matches.
    /// </summary>
    private NommableValeurVM<EnumOrientationLabelsAxeGraphique> GetOrientationLabelSelectionnee() => OrientationsLabelsAxeGraphique.FirstOrDefault(MatchesOrientationLabels);

    private void SetOrientationLabelsAxeGraphique(NommableValeurVM<EnumOrientationLabelsAxeGraphique> value)
    {
        ObjetBinded.OrientationLabelsAxeGraphique = value.Valeur;
        OnPropertyChanged(orientationLabelsUndoRedoName);
    }

    public NommableValeurVM<EnumOrientationLabelsAxeGraphique> OrientationLabelsAxeGraphiqueUndoRedo
    {
        get => GetOrientationLabelSelectionnee();
        set
        {
            // This step stores list items, not enum values. Because the orientation list is built
            // once and never cleared here, the stored old item stays one of the list's own
            // objects.
            var undoRedo = new ChangerPropriete<ProprieteGraphiqueCenterVM, NommableValeurVM<EnumOrientationLabelsAxeGraphique>>(this, static (x, y) => x.SetOrientationLabelsAxeGraphique(y), GetOrientationLabelSelectionnee(), value, Traduction.rs_OrientationDesLibelles);
            undoRedoManager.AjouterEtDo(undoRedo);
        }
    }
    #endregion

    #region TexteLongLabels
    private readonly MyObservableNommableValeurCollection<EnumTexteLongLabelsAxeGraphique> textesLongsLabels;
    public MyObservableNommableValeurCollection<EnumTexteLongLabelsAxeGraphique> TextesLongsLabelsAxeGraphique => textesLongsLabels;
    private NommableValeurVM<EnumTexteLongLabelsAxeGraphique> GetTexteLongLabelSelectionne() => TextesLongsLabelsAxeGraphique.FirstOrDefault(MatchesTexteLongLabels);

    /// <summary>
    /// Only the item's Valeur is written to the model. The item itself is kept only by the undo
    /// step.
    /// </summary>
    private void SetTexteLongLabelsAxeGraphique(NommableValeurVM<EnumTexteLongLabelsAxeGraphique> value)
    {
        ObjetBinded.TexteLongLabelsAxeGraphique = value.Valeur;
        OnPropertyChanged(texteLongLabelsUndoRedoName);
    }

    public NommableValeurVM<EnumTexteLongLabelsAxeGraphique> TexteLongLabelsAxeGraphiqueUndoRedo
    {
        get => GetTexteLongLabelSelectionne();
        set
        {
            // Same pattern as orientation: the old value is the list item that currently matches
            // the model's long-text setting.
            var undoRedo = new ChangerPropriete<ProprieteGraphiqueCenterVM, NommableValeurVM<EnumTexteLongLabelsAxeGraphique>>(this, static (x, y) => x.SetTexteLongLabelsAxeGraphique(y), GetTexteLongLabelSelectionne(), value, Traduction.rs_GestionDesTextesLongs);
            undoRedoManager.AjouterEtDo(undoRedo);
        }
    }
    #endregion

    /// <summary>
    /// Parses the displayed text with only a leading sign and a decimal point allowed, so
    /// whitespace, thousands separators and exponents make it invalid. The order of checks is:
    /// target hidden means success; unparsable text is an error; when
    /// SuperTypeReportValues.aiu(typeReport) holds, a value below 0 or above 1 is an error. For
    /// example, 1.5 fails the range check while 0.75 and 1 pass, and without that condition 1.5 is
    /// accepted.
    /// </summary>
    private MyException.FW.Interface.IRetourAvecErreur ValiderValeurCible()
    {
        var isValeurCibleValide = double.TryParse(ValeurCibleAffichee, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out var valeurCible);
        if (!GetAfficherCible())
            return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
        if (!isValeurCibleValide)
            return new MyException.FW.Classe.RetourAvecErreur(false, Traduction.rs_ValeurCibleInvalide);
        if (SuperTypeReportValues.aiu(typeReport) && valeurCible is < 0 or > 1)
            return new MyException.FW.Classe.RetourAvecErreur(false, Traduction.rs_TypeGraphiqueAutoriseValeurCibleCompriseEntre0Et1);
        return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Matches by enum value rather than by item, so it also works on the new items after a
    /// rebuild.
    /// </summary>
    private bool MatchesAffichageLabels(NommableValeurVM<EnumAffichageLabelsAxeGraphique> value) => value.Valeur == GetAffichageLabelsAxeGraphique();
    private bool MatchesOrientationLabels(NommableValeurVM<EnumOrientationLabelsAxeGraphique> x) => x.Valeur == ObjetBinded.OrientationLabelsAxeGraphique;
    private bool MatchesTexteLongLabels(NommableValeurVM<EnumTexteLongLabelsAxeGraphique> x) => x.Valeur == ObjetBinded.TexteLongLabelsAxeGraphique;

    #region UndoRedoProperty
    /// <summary>
    /// Property names for change notifications are computed once from property expressions.
    /// Renaming a property therefore keeps its notification name in step.
    /// </summary>
    private static readonly string graphiqueCombinedName = MyCore.FW.Helper.ReflexionHelper<ProprieteGraphiqueCenterVM>.GetNomMembreAvecAjout(x => x.IsGraphiqueCombined);
    private static readonly string courbeAxeSecondaireName = MyCore.FW.Helper.ReflexionHelper<ProprieteGraphiqueCenterVM>.GetNomMembreAvecAjout(x => x.IsGraphiqueCombinedCourbeAxeSecondaireUndoRedo);
    private static readonly string afficherCibleName = MyCore.FW.Helper.ReflexionHelper<ProprieteGraphiqueCenterVM>.GetNomMembreAvecAjout(x => x.IsAfficherCibleUndoRedo);
    private static readonly string valeurCibleAfficheeName = MyCore.FW.Helper.ReflexionHelper<ProprieteGraphiqueCenterVM>.GetNomMembreAvecAjout(x => x.ValeurCibleAffichee);
    private static readonly string etiquetteFixeName = MyCore.FW.Helper.ReflexionHelper<ProprieteGraphiqueCenterVM>.GetNomMembreAvecAjout(x => x.IsEtiquetteFixeUndoRedo);
    private static readonly string etiquettePourcentageName = MyCore.FW.Helper.ReflexionHelper<ProprieteGraphiqueCenterVM>.GetNomMembreAvecAjout(x => x.IsEtiquetteAfficherPourcentageUndoRedo);
    private static readonly string infoBulleLibelleName = MyCore.FW.Helper.ReflexionHelper<ProprieteGraphiqueCenterVM>.GetNomMembreAvecAjout(x => x.IsInfoBulleAfficherLibelleValeurUndoRedo);
    private static readonly string infoBulleValeurName = MyCore.FW.Helper.ReflexionHelper<ProprieteGraphiqueCenterVM>.GetNomMembreAvecAjout(x => x.IsInfoBulleAfficherValeurUndoRedo);
    private static readonly string infoBullePourcentageName = MyCore.FW.Helper.ReflexionHelper<ProprieteGraphiqueCenterVM>.GetNomMembreAvecAjout(x => x.IsInfoBulleAfficherPourcentageUndoRedo);
    private static readonly string libelleOrdonneesName = MyCore.FW.Helper.ReflexionHelper<ProprieteGraphiqueCenterVM>.GetNomMembreAvecAjout(x => x.IsAfficherLibelleOrdonneesUndoRedo);
    private static readonly string afficherPointsName = MyCore.FW.Helper.ReflexionHelper<ProprieteGraphiqueCenterVM>.GetNomMembreAvecAjout(x => x.IsAfficherPointsUndoRedo);
    private static readonly string affichageLabelsPersonnaliseName = MyCore.FW.Helper.ReflexionHelper<ProprieteGraphiqueCenterVM>.GetNomMembreAvecAjout(x => x.IsAffichageLabelsPersonnalised);
    private static readonly string affichageLabelsUndoRedoName = MyCore.FW.Helper.ReflexionHelper<ProprieteGraphiqueCenterVM>.GetNomMembreAvecAjout(x => x.AffichageLabelsAxeGraphiqueUndoRedo);
    private static readonly string orientationLabelsUndoRedoName = MyCore.FW.Helper.ReflexionHelper<ProprieteGraphiqueCenterVM>.GetNomMembreAvecAjout(x => x.OrientationLabelsAxeGraphiqueUndoRedo);
    private static readonly string texteLongLabelsUndoRedoName = MyCore.FW.Helper.ReflexionHelper<ProprieteGraphiqueCenterVM>.GetNomMembreAvecAjout(x => x.TexteLongLabelsAxeGraphiqueUndoRedo);
    #endregion
}
