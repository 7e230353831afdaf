/*
 * Builds a filter group: an ordered list of child filters joined by an And or Or operator, which
 * is itself a filter and can nest inside another group. Enumerer walks the group and its subtree,
 * while the enumerators return only direct children. GetCompatibilite folds each child's execution
 * mode, SQL, TelbeZa, either or split, into one result for the group, according to the operator.
 * Loading and saving extend the base with the operator and a class key. Copy deep-copies the child
 * list and then points every child back at this group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Interface;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;

namespace MyKernel.BI.BI.Classe;

[ClasseAutomatized(Cle = "FilterGroup", HasPostCopy = true)]
public sealed partial class FiltreGroupe : FiltreBase, IFiltreGroupeExecution, IMyGroupe, IMyGroupe<IFiltreExecutionBase, IFiltreGroupeExecution, IReadOnlyList<IFiltreExecutionBase>>, ICopyable,
    IMyComposite<IFiltreExecutionBase, IFiltreGroupeExecution, IReadOnlyList<IFiltreExecutionBase>>,
    IReadOnlyCollection<IFiltreExecutionBase>, IEnumerable<FiltreBase>, IMyGroupe<FiltreBase, FiltreGroupe, List<FiltreBase>>
{
    #region Les propriétés
    IEnumerable<IFiltreExecutionBase> IMyGroupe<IFiltreExecutionBase, IFiltreGroupeExecution, IReadOnlyList<IFiltreExecutionBase>>.Enumerer() => Enumerer();
    IList IMyGroupe.Liste => Liste;

    [ProprieteAutomatized(TypeDeCopie = EnumCasDeCopie.ListeDObjet, IsPersistant = false)]
    public List<FiltreBase> Liste { get; private set; }

    /// <summary>
    /// Maps the two persisted operator constants to And and Or; any other value throws
    /// InterneException.
    /// </summary>
    private static EnumOperateurLogique ConvertToEnum(string gr)
    {
        string str;
        switch (gr)
        {
            case ProprieteFiltreGray.CONVERSION_OperateurLogique_ET:
                str = EnumOperateurLogique.And.ToString();
                break;
            case ProprieteFiltreGray.CONVERSION_OperateurLogique_OU:
                str = EnumOperateurLogique.Or.ToString();
                break;
            default:
                throw new InterneException("Erreur de donnée : OperateurLogique " + gr + " non compréhensible");
        }
        if (!Enum.TryParse(str, out EnumOperateurLogique value))
        {
            Enum.TryParse(gr, out value);
        }


        return value;
    }

    #region Operateur
    [ProprieteAutomatized(Cle = "Operator", CleGray = "OperateurLogique", NomFonctionConvertionGrayPink = "ConvertEnumOperateurLogiqueGrey", ValeurParDefaut = EnumOperateurLogique.And)]
    public EnumOperateurLogique Operateur { get; set; }
    #endregion

    /// <summary>
    /// Default group name, taken from the translated resource and upper-cased.
    /// </summary>
    public static string IdentifiantParDefaut => Traduction.rs_Groupe.ToUpper();

    #region Cle
    private const string NOM = "FilterGroup";

    /// <summary>
    /// Written under the CLE key on save so the stored group can be identified as a FilterGroup.
    /// </summary>
    [ProprieteAutomatized(IsCopyable = false, IsInitialiser = false, Cle = NOM, ConditionCharger = "false")]
    private static string CleAssociationEnregistrable => NOM;
    #endregion


    #endregion

    #region Constructeurs

    public FiltreGroupe() : this(string.Empty, null)
    {
    }

    public FiltreGroupe(string id, FiltreGroupe? parent) : base(id, parent)
    {
    }
    #endregion

    #region GetEnumerator
    IReadOnlyList<IFiltreExecutionBase> IMyGroupe<IFiltreExecutionBase, IFiltreGroupeExecution, IReadOnlyList<IFiltreExecutionBase>>.Liste => Liste;
    #endregion



    #region Enumerer
    /// <summary>
    /// Yields this group first, then the items EnumererArbre returns for the children, so a group
    /// with no children yields only itself.
    /// </summary>
    public IEnumerable<FiltreBase> Enumerer()
    {
        yield return this;
        foreach (FiltreBase item in Liste.EnumererArbre<FiltreBase, FiltreGroupe, List<FiltreBase>>())
        {
            yield return item;
        }
    }
    #endregion

    #region Autre fonction
    /// <summary>
    /// Only active Filtre children and all child groups are considered; inactive filters and other
    /// kinds of children are ignored. Each child is evaluated in mixed mode without forcing,
    /// whatever arguments this call received.
    /// </summary>
    public override EnumCompatibiliteExecutionFiltre GetCompatibilite(EnumTypeExecution typeExecution, bool isForcerEnfantMemeExecution, bool isTraductionSQLPossible)
    {
        List<FiltreBase> ListFiltreTest = new List<FiltreBase>();
        foreach (FiltreBase item in Liste)
        {
            if (item is Filtre f && f.IsActif == true)
                ListFiltreTest.Add(item);
            else if (item is FiltreGroupe f2)
                ListFiltreTest.Add(item);
        }

        // With nothing to evaluate, the group places no constraint and can run either way.
        if (ListFiltreTest.Count == 0)
            return EnumCompatibiliteExecutionFiltre.ExecutableSoitSQLSoitTelbeZa;

        List<EnumCompatibiliteExecutionFiltre> listCompatibilite = ListFiltreTest.Select(filtre => filtre.GetCompatibilite(EnumTypeExecution.ModeMixte, false, isTraductionSQLPossible)).ToList();

        // A formula error in any child outranks Aucun, and Aucun outranks every other combination.
        if (listCompatibilite.Any(x => x == EnumCompatibiliteExecutionFiltre.ErreurFormule))
            return EnumCompatibiliteExecutionFiltre.ErreurFormule;
        else if (listCompatibilite.Any(x => x == EnumCompatibiliteExecutionFiltre.Aucun))
            return EnumCompatibiliteExecutionFiltre.Aucun;

        bool hasExecutionComplet = listCompatibilite.Any(x => x == EnumCompatibiliteExecutionFiltre.ExecutableSoitSQLSoitTelbeZa); ;
        bool hasSQL = listCompatibilite.Any(x => x == EnumCompatibiliteExecutionFiltre.ExecutableUniquementSQL);
        bool hasTelbeZa = listCompatibilite.Any(x => x == EnumCompatibiliteExecutionFiltre.ExecutableUniquementTelbeZa);
        bool hasMixte = listCompatibilite.Any(x => x == EnumCompatibiliteExecutionFiltre.ExecutedMoitieSQLMoitieTelbeZa);
        // When every child can run either way, so can the group.
        if (hasExecutionComplet && !hasSQL && !hasTelbeZa && !hasMixte)
            return EnumCompatibiliteExecutionFiltre.ExecutableSoitSQLSoitTelbeZa;


        // With Or, or when forced, all children must run on the same side. For example, children
        // [SQL, either] give SQL, children [SQL, TelbeZa] reach the final Aucun, and any split
        // child gives Aucun. With And the parts can be separated: [SQL, TelbeZa] or any split
        // child gives a split result.
        if (Operateur == EnumOperateurLogique.Or || isForcerEnfantMemeExecution)
        {
            // En OU :
            // Les uniquements SQL ne peuvent pas être traduit en TelbeZa
            if (hasMixte)
                return EnumCompatibiliteExecutionFiltre.Aucun;
            else if (hasSQL && !hasTelbeZa)
                return EnumCompatibiliteExecutionFiltre.ExecutableUniquementSQL;
            else if (hasTelbeZa && !hasSQL)
                return EnumCompatibiliteExecutionFiltre.ExecutableUniquementTelbeZa;
        }
        else
        {
            // En ET :
            // Les mixtes ne peuvent pas être traduit en SQL et en mR

            if (hasMixte || (hasSQL && hasTelbeZa))
                return EnumCompatibiliteExecutionFiltre.ExecutedMoitieSQLMoitieTelbeZa;

            // Under And, SQL-only children together with "either" children give SQL; children
            // [TelbeZa, either] give TelbeZa.
            if (hasSQL || (hasExecutionComplet && !hasTelbeZa))
                return EnumCompatibiliteExecutionFiltre.ExecutableUniquementSQL;
            else if (hasTelbeZa)
                return EnumCompatibiliteExecutionFiltre.ExecutableUniquementTelbeZa;
            else if (hasExecutionComplet)
                return EnumCompatibiliteExecutionFiltre.ExecutableSoitSQLSoitTelbeZa;
        }
        // Reached under Or when SQL-only and TelbeZa-only children are both present.
        return EnumCompatibiliteExecutionFiltre.Aucun;
    }

    /// <summary>
    /// Unlike Enumerer, these enumerators cover direct children only, without the group itself.
    /// </summary>
    IEnumerator<IFiltreExecutionBase> IEnumerable<IFiltreExecutionBase>.GetEnumerator() => Liste.GetEnumerator();

    IEnumerator<FiltreBase> IEnumerable<FiltreBase>.GetEnumerator() => Liste.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => Liste.GetEnumerator();

    public bool HasFiltreActif()
    {
        // Searches the whole tree returned by Enumerer, not just direct children.
        return Enumerer().OfType<Filtre>().Any(x => x.IsActif);
    }

    public void Add(FiltreBase filtre)
    {
        // Appends only; the child's Parent and GroupeParent are left unchanged.
        Liste.Add(filtre);
    }
    public int Count => Liste.Count;

    #endregion

    #region Méthode privée
    /// <summary>
    /// Setting Parent also sets each child's GroupeParent to this group's Identifiant.
    /// </summary>
    private void AssocierParent()
    {
        foreach (var item in Liste)
        {
            item.Parent = this;
        }
    }
    #endregion


    public override ICopyable CreerInstance()
    {
        return new FiltreGroupe();
    }



    #region MyPersistance interface

    #region Client : Charger/Enregistrer Méthode
    public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        RetourAvecListErreur retour = new RetourAvecListErreur();
        // base.Charger calls the overridden Initialiser, so Liste is emptied and Operateur reset
        // to And before loading. Children are not loaded here.
        RetourAvecListErreur retourBase = base.Charger(groupe, args, isChargerDepuisGray);

        // On a base failure the operator is not read and stays And.
        if (!retourBase.IsOperationReussie)
            return retourBase;

        // A missing operator gives And, and values from the alternate key pass through
        // ConvertToEnum.
        Operateur = groupe.GetProprieteAndRemove(ProprietesFiltreGroupe.OPERATEURLOGIQUE, ProprietesGrayFiltreGroupe.OPERATEURLOGIQUE, EnumOperateurLogique.And, ConvertToEnum);

        return retour;
    }

    public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        // Children are not written here; Liste is marked non-persistent.
        base.Enregistrer(groupe, args);
        groupe.AjouterValeur(Operateur, ProprietesFiltreGroupe.OPERATEURLOGIQUE, EnumOperateurLogique.And);
        groupe.AjouterValeur(CleAssociationEnregistrable, ProprietesFiltreGroupe.CLE);
    }
    #endregion




    #endregion

    #region Interface ICopyable

    public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        base.Copy(elementACopier, copyArgs);

        FiltreGroupe? filtreACopier = elementACopier as FiltreGroupe ??
            throw new InterneException( $"Can not copy {elementACopier.GetType()} in " + this.GetType());

        // Deep-copies the source children into this list using copyArgs.
        Cloneur.CopyList(Liste, (IEnumerable<FiltreBase>)filtreACopier.Liste, copyArgs);


        Operateur = filtreACopier.Operateur;

        // Runs after base.Copy has copied Identifiant, so each child's GroupeParent receives the
        // new identifier.
        AssocierParent();
    }
    #endregion


    #region Méthode virtual protected

    /// <summary>
    /// Runs from the base constructor and from Charger, so Liste exists before any FiltreGroupe
    /// constructor body or load step uses it.
    /// </summary>
    protected override void Initialiser()
    {
        base.Initialiser();

        Liste = new List<FiltreBase>();

        Operateur = EnumOperateurLogique.And;
    }
    #endregion

    #region Autre 
    public override string Cle
    {
        get
        {
            return NOM;
        }
    }
    #endregion
}
