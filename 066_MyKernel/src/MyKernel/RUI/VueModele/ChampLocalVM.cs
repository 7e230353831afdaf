/*
 * View model for a local field (Champ) that edits its name, type, description, qualification,
 * language, formula and display mask. The constructor builds two rules and adds them to Regles:
 * one checks that the name is unique across the destination field tree, the other checks that the
 * formula is valid. Setters that change the type, language or formula write to the bound Champ,
 * re-run the formula rule, and then raise property change. The formula is stored with identifiers
 * and shown with field names, and MoteurTraductionChampFormule translates between the two using a
 * container built from the Champ's owner.
 */
using GalroVik.RUI.VueModele.Interface;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.RUI.Commun.Regle;
using MyKernel.RUI.Helper;
using MyKernel.RUI.VueModele.Helper;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;
using MyTableur.FW;
using MyTableur.FW.MyEnum;
using MyTranslation.FW.MyEnum;

namespace MyKernel.RUI.VueModele;

public sealed class ChampLocalVM : ChampBaseLocalBaseVM, IChampAvecRegleNomVM, IProprieteChampCalculedVM<Champ>
{
    #region Fields

    private readonly RegleNomChampUnique regleNom;
    private readonly RegleBase regleFormuleValide;

    private static readonly string proprieteType = ReflexionHelper<ChampLocalVM>.GetNomMembreAvecAjout(e => e.Type);
    private static readonly string proprieteDescription = ReflexionHelper<ChampLocalVM>.GetNomMembreAvecAjout(e => e.Description);
    private static readonly string proprieteQualification = ReflexionHelper<ChampLocalVM>.GetNomMembreAvecAjout(e =>
        e.Qualification);

    private static readonly string proprieteLangue = ReflexionHelper<ChampLocalVM>.GetNomMembreAvecAjout(e =>
        e.Langue);

    private static readonly string proprieteTexteFormuleAvecNomChamp = ReflexionHelper<ChampLocalVM>.GetNomMembreAvecAjout(e =>
        e.TexteFormuleAvecNomChamp);

    #endregion

    #region Constructors

    public ChampLocalVM(Champ item, IReadOnlyTableCorrespondanceOwner tableCorrespondanceOwner, ConfigurationFichierBaseVM configurationLocale, ISelecteur selecteur, EnumTypeExecution typeExecution, ChampGroupeLocalVM parent) : base(item, configurationLocale, selecteur, parent)
    {
        // The stored mask and the field's type, converted back to its BI form, go through
        // ConversionMasqueAffichageHelper, and the result is written back to the Champ through the
        // Masque setter.
        Masque = ConversionMasqueAffichageHelper.RetrouverMasqueSiPersonnalised(ObjetBinded.Masque, TypeComposeChampVMHelper.ConvertTypeToBI(Type));

        // The rule gets a delegate rather than a list, so the destination field tree is enumerated
        // on every check and includes fields added or removed after construction.
        regleNom = new RegleNomChampUnique(this, () =>
            ChampVMHelper.EnumererArbreChamp<ChampBaseLocalBaseVM>(ConfigurationLocale.ChampsDestinations).OfType<IChampAvecRegleNomVM>());
        Regles.Add(RegleNom);

        // Identifiers are resolved against the Champ's owner, the same source that
        // TexteFormuleAvecNomChamp and SetFormuleAvecNomChamp use.
        regleFormuleValide = new FormuleValide<Champ>(this, new ContainerGenerateurIdentifiantChamp(ObjetBinded.Owner), tableCorrespondanceOwner, false, typeExecution);
        Regles.Add(RegleFormuleValide);
    }

    #endregion

    #region Properties

    public RegleNomChampUnique RegleNom => regleNom;

    public RegleBase RegleFormuleValide => regleFormuleValide;

    public override Champ ObjetBinded => (Champ)base.ObjetBinded;


    public override string Nom
    {
        get => base.Nom;
        set
        {
            base.Nom = value;
            // The configuration is notified after the base name has changed, so it sees the new
            // value.
            ConfigurationLocale.MettreAJourApresRenommageChamp();
        }
    }

    public EnumTypeComposeChampVM Type
    {
        get => TypeComposeChampVMHelper.ConvertTypeToVM(ObjetBinded.Type, ObjetBinded.ReferentielLocalisation);
        set
        {
            // The comparison uses the VM form of the current type, so assigning the same value
            // changes nothing and raises no notification.
            if (value != TypeComposeChampVMHelper.ConvertTypeToVM(ObjetBinded.Type, ObjetBinded.ReferentielLocalisation))
            {
                ObjetBinded.Type =
                    TypeComposeChampVMHelper.ConvertTypeToBI(value);
                // A type change can change whether the formula is valid, so the rule is re-checked
                // before listeners are notified.
                RegleFormuleValide
                    ?.Verifier();
                OnPropertyChanged(proprieteType);
            }
        }
    }

    public string Description
    {
        get => ObjetBinded.Description;
        set
        {
            // Unlike Qualification, this setter notifies even when the value is unchanged.
            ObjetBinded.Description = value;
            OnPropertyChanged(proprieteDescription);
        }
    }

    public EnumQualification Qualification
    {
        get => ObjetBinded.Qualification;
        set
        {
            if (value != ObjetBinded.Qualification)
            {
                ObjetBinded.Qualification = value;
                OnPropertyChanged(proprieteQualification);
            }
        }
    }

    public EnumLangue Langue
    {
        get => ObjetBinded.TexteFormule.Langue;
        // An init accessor runs after the constructor body, so RegleFormuleValide is already set
        // here. Both Langue and the displayed formula are notified because the translation changes
        // the text.
        init
        {
            ObjetBinded.TexteFormule.SetLangueEtTraduire(value);
            RegleFormuleValide
                ?.Verifier();
            OnPropertyChanged(proprieteLangue);
            OnPropertyChanged(proprieteTexteFormuleAvecNomChamp);
        }
    }

    /// <summary>
    /// This is the stored text as it is, with identifiers and without translation.
    /// </summary>
    public string TexteFormuleAvecIdentifiant => ObjetBinded.TexteFormule.TexteOrigine;

    /// <summary>
    /// The text is recomputed on every read, so shown names follow renamed fields only when a
    /// property change for this property is raised.
    /// </summary>
    public string TexteFormuleAvecNomChamp =>
        MoteurTraductionChampFormule.TraduireIdentifiantEtNom(ObjetBinded.TexteFormule, new ContainerGenerateurIdentifiantChamp(ObjetBinded.Owner), EnumSensTraductionChamp.IdentifiantVersNom, null);

    /// <summary>
    /// Other code calls this when field names change, because this object cannot detect those
    /// changes itself.
    /// </summary>
    public void MettreAJourTexteFormuleAvecNomChamp()
    {
        OnPropertyChanged(proprieteTexteFormuleAvecNomChamp);
    }

    /// <summary>
    /// Names are translated to identifiers before storing, so the stored text always refers to
    /// fields by identifier.
    /// </summary>
    public void SetFormuleAvecNomChamp(string formule, EnumLangue langue)
    {
        ObjetBinded.TexteFormule.SetTexte(
            MoteurTraductionChampFormule.TraduireIdentifiantEtNom(new TexteFormule(formule, langue), new ContainerGenerateurIdentifiantChamp(ObjetBinded.Owner), EnumSensTraductionChamp.NomVersIdentifiant, null), langue, ObjetBinded.Owner);
        RegleFormuleValide
            ?.Verifier();
        OnPropertyChanged(proprieteTexteFormuleAvecNomChamp);
    }


    /// <summary>
    /// The text is stored without translation, so the caller must already supply identifiers.
    /// </summary>
    public void SetFormuleAvecIdentifiant(string formule, EnumLangue langue)
    {
        ObjetBinded.TexteFormule.SetTexte(formule, langue,
            ObjetBinded.Owner);
        RegleFormuleValide?.Verifier();
        OnPropertyChanged(proprieteTexteFormuleAvecNomChamp);
    }

    /// <summary>
    /// Assigning a mask raises no property change.
    /// </summary>
    public MasqueAffichage Masque
    {
        get => ObjetBinded.Masque;
        set => ObjetBinded.Masque = value;
    }

    #endregion

    #region Methods

    #endregion
}
