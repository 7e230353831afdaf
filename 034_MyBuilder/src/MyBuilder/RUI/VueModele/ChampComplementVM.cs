/*
 * Wraps a Champ business object for the view layer inside a complement model. It exposes the
 * field's type, formula text, display mask, favourite flag and description, and raises
 * property-change notifications when its setters change the bound object. The constructor adds a
 * name-uniqueness rule to Regles and two obsolescence rules to Avertissements, running Verifier on
 * the two obsolescence rules straight away. The formula is stored on the bound object in
 * identifier form and translated to names only for display. Substituting a field updates the name,
 * the source field and the formula references together.
 */
using MyBuilder.RUI.VueModele.Regles;
using MyCore.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur;
using MyKernel.BI.MyManager.Classe;
using MyKernel.RUI.Helper;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele.Regle;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace MyBuilder.RUI.VueModele;

[DebuggerDisplay("ChampComplementVM ({Nom})")]
///<summary>
///XXX_VM représente le view model pour un 'XXX'
///</summary>	
public partial class ChampComplementVM : ChampBaseComplementBaseVM, INomChampUniqueVM, IChampVM, IMyFeuille<ChampBaseComplementBaseVM, ChampGroupeComplementVM, MyObservableChampComplementCollection>, IProprieteChampCalculedVM<Champ>, IElementObsoleteRemplacable
{
    #region Constructeurs

    internal ChampComplementVM(Champ c, ComplementModeleVM e, ISelecteur n) : base(c, e, n)
    {
        // The uniqueness rule is scoped to the complement model e and, unlike the two rules below,
        // is not verified here.
        nomChampUniqueRule = new NomChampUniqueDansComplementModele(this, e);
        Regles.Add(nomChampUniqueRule);

        // Verifier runs before the rule is added, so the warning already reflects the field's
        // state when the view model is created.
        regleUtiliseChampObsolete = new RegleUtiliseChampObsolete(c, this, e.GetUndoRedoManager(), false);
        regleUtiliseChampObsolete.Verifier();
        Avertissements.Add(regleUtiliseChampObsolete);

        regleChampObsolete = new RegleChampObsolete(c, this, e.GetUndoRedoManager());
        regleChampObsolete.Verifier();
        Avertissements.Add(regleChampObsolete);
    }

    #endregion Constructeurs

    #region Propriétés

    #region Actions pour IRecherchable

    public NomChampUniqueDansComplementModele NomChampUnique => nomChampUniqueRule;

    #endregion Actions pour IRecherchable

    /// <summary>
    /// Objet binded (my/définition BI qui correspond au champ de la view model)
    /// </summary>
    public override Champ ObjetBinded => (Champ)base.ObjetBinded;

    public RegleChampObsolete RegleChampObsolete => regleChampObsolete;

    public RegleUtiliseChampObsolete RegleUtiliseChampObsolete => regleUtiliseChampObsolete;

    /// <summary>
    /// Built once per type from the expression x =&gt; x.Type and reused by both the Type setter
    /// and NotifyTypeChanged.
    /// </summary>
    private static readonly string typePropertyName = ReflexionHelper<ChampComplementVM>.GetNomMembreAvecAjout(x => x.Type);

    /// <summary>
    /// view model permet de vmer le bi
    /// </summary>
    public EnumTypeComposeChampVM Type
    {
        // Recomputed on every read from both the BI type and ReferentielLocalisation, so a change
        // to either can change the value seen here.
        get => TypeComposeChampVMHelper.ConvertTypeToVM(ObjetBinded.Type, ObjetBinded.ReferentielLocalisation);

        set
        {
            // Comparing against the converted current value skips both the write and the
            // notification when nothing would change. The setter writes only ObjetBinded.Type and
            // leaves ReferentielLocalisation as it is.
            if (value != Type)
            {
                ObjetBinded.Type = TypeComposeChampVMHelper.ConvertTypeToBI(value);

                OnPropertyChanged(typePropertyName);
            }
        }
    }

    /// <summary>
    /// Raises the Type notification when the bound object's type was changed without going through
    /// the setter.
    /// </summary>
    internal void NotifyTypeChanged()
    {
        OnPropertyChanged(typePropertyName);
    }

    protected static readonly string _QualificationName = ReflexionHelper<ChampComplementVM>.GetNomMembreAvecAjout(x => x.Qualification);

    public string Description => ObjetBinded.Description;
    public EnumQualification Qualification => ObjetBinded.Qualification;

    public MyTranslation.FW.MyEnum.EnumLangue Langue
    {
        get => ObjetBinded.TexteFormule.Langue;
        // Init-only, so it can be set only while the object is being initialised. Changing the
        // language also re-translates the formula, which is why both Langue and the formula text
        // are notified.
        internal init
        {
            ObjetBinded.TexteFormule.SetLangueEtTraduire(value);

            OnPropertyChanged(languePropertyName);
            OnPropertyChanged(texteFormulePropertyName);
        }
    }

    private static readonly string languePropertyName = ReflexionHelper<ChampComplementVM>.GetNomMembreAvecAjout(x => x.Langue);
    public string TexteFormuleAvecNomChamp
    {
        get
        {
            //Important : ce code est nécessaire pour les formules de projets (ex : TranslateKPIAnnuelToAnal) : il faut retraduire la formule identifant avec la bonne langue pour empecher l'effacement des formules quand on change de langue (utilisation bindind formule ranalyse avec langue par défaut translate) !
            var langue = ((ManagerProjetClient)ComplementModeleVM.GetProjetManager()).GetLangueEffectivePourFormule();
            // This getter can change state. When the project's effective formula language differs,
            // it re-translates the stored formula and refreshes every calculated field in the
            // complement model. Later reads skip this step once the two languages match.
            if (langue != ObjetBinded.TexteFormule.Langue)
            {
                ObjetBinded.TexteFormule.SetLangueEtTraduire(langue);
                MettreAJourTexteFormuleAvecNomChamp();
            }
            // Translates identifiers to names, using identifiers generated from the owner. The
            // project argument is null when Owner is not a Modele.
            return MoteurTraductionChampFormule.TraduireIdentifiantEtNom(ObjetBinded.TexteFormule, new ContainerGenerateurIdentifiantChamp(ObjetBinded.Owner), EnumSensTraductionChamp.IdentifiantVersNom, (ObjetBinded.Owner as Modele)?.GetProjet());
        }
    }

    public void MettreAJourTexteFormuleAvecNomChamp()
    {
        //Il faut appliquer à toutes les formules, car toutes les formules peuvent utiliser le champ modifié pour setter la nouvelle valeur du champ (principe :  SetFormuleAvecNomChamp(TraduireIdentifiantEtNom)) => il faudrait récupérer la liste des formules qui utilise le champ de modèle.
        ComplementModeleVM.InitialiserCalculedChamps();
        // Notified after the calculated fields are reinitialised, so bindings read the refreshed
        // text.
        OnPropertyChanged(texteFormulePropertyName);
    }

    private static readonly string texteFormulePropertyName = ReflexionHelper<ChampComplementVM>.GetNomMembreAvecAjout(x => x.TexteFormuleAvecNomChamp);

    public virtual void SetFormuleAvecNomChamp(string formule, MyTranslation.FW.MyEnum.EnumLangue langue)
    {
        // Runs the reverse translation, from names to identifiers, before storing. The stored text
        // therefore stays in identifier form, which is what TexteFormuleAvecIdentifiant returns.
        ObjetBinded.TexteFormule.SetTexte(MoteurTraductionChampFormule.TraduireIdentifiantEtNom(new TexteFormule(formule, langue), new ContainerGenerateurIdentifiantChamp(ObjetBinded.Owner), EnumSensTraductionChamp.NomVersIdentifiant, (ObjetBinded.Owner as Modele)?.GetProjet()), langue, ObjetBinded.Owner);
        OnPropertyChanged(texteFormulePropertyName);
    }


    public virtual void SetFormuleAvecIdentifiant(string formule, MyTranslation.FW.MyEnum.EnumLangue langue)
    {
        // Stores the text unchanged, for callers that already hold the formula in identifier form.
        ObjetBinded.TexteFormule.SetTexte(formule, langue, ObjetBinded.Owner);
        OnPropertyChanged(texteFormulePropertyName);
    }

    public string TexteFormuleAvecIdentifiant => ObjetBinded.TexteFormule.TexteOrigine;

    public void SetMasque(MasqueAffichage masque)
    {
        // Type is converted back to its BI form to resolve a custom mask. Assigning Masque raises
        // no property-change notification.
        Masque = ConversionMasqueAffichageHelper.RetrouverMasqueSiPersonnalised(masque, TypeComposeChampVMHelper.ConvertTypeToBI(Type));        
    }

    public MasqueAffichage Masque
    {
        get => ObjetBinded.Masque;
        set => ObjetBinded.Masque = value;
    }

    private static readonly string isFavoriPropertyName = ReflexionHelper<ChampComplementVM>.GetNomMembreAvecAjout(x => x.IsFavori);
    public bool IsFavori
    {
        get => ObjetBinded.IsFavori;
        set
        {
            // Unlike Type, this setter notifies even when the value does not change.
            ObjetBinded.IsFavori = value;

            OnPropertyChanged(isFavoriPropertyName);
        }
    }

    /// <summary>
    /// Uses the same conversion as Type, but reads from TypeAvecAgregation instead.
    /// </summary>
    public EnumTypeComposeChampVM TypeAvecAgregation => TypeComposeChampVMHelper.ConvertTypeToVM(ObjetBinded.TypeAvecAgregation, ObjetBinded.ReferentielLocalisation);

    public void SetChampSubstitution(Champ champOrigine, Champ champDeSubstitution)
    {
        // A ChampCalculedVM keeps its own name; every other field takes the substitute's name.
        if (this is not ChampCalculedVM)
            Nom = champDeSubstitution.Nom;
        ObjetBinded.ChampSource = champDeSubstitution;
        // Rewrites the formula's references from the original field to the substitute, so the
        // formula stays consistent with ChampSource.
        ObjetBinded.TexteFormule.RemplacerChamp(champOrigine, champDeSubstitution);
    }

    private readonly NomChampUniqueDansComplementModele nomChampUniqueRule;
    private readonly RegleChampObsolete regleChampObsolete;
    private readonly RegleUtiliseChampObsolete regleUtiliseChampObsolete;

    public IEnumerable<RegleBase> ReglesPourObsolescences()
    {
        // Yields the three rules in a fixed order: use of an obsolete field, obsolete field, then
        // name uniqueness.
        yield return RegleUtiliseChampObsolete;
        yield return RegleChampObsolete;
        yield return nomChampUniqueRule;
    }
    #endregion Propriétés

}
