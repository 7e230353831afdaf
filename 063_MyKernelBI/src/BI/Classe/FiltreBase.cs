/*
 * Defines the shared state of every node in a filter tree: an identifier, a negation flag, an
 * inheritance object, and a parent group kept both as an object and as that group's identifier
 * string. Construction and Charger both call the virtual Initialiser first, so subclasses reset
 * their own state before any value is assigned or loaded. Charger reads the parent id, the id and
 * IsNot, then the Heritage unless the arguments mark a cache save. Enregistrer writes the same
 * values in the same order. Copy copies each of these fields from another FiltreBase.
 */
using MyCore.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Interface;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Moteur.MyEnum.MyFormuleParenthese;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System.Collections.Generic;



using MyKernel.BI.BI.Interface;
using MyException.FW.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.Moteur.Interface;

namespace MyKernel.BI.BI.Classe;

[ClasseAutomatized(Cle = "FilterBase", HasPostEnregistrer = true, HasPostCharger = true)]
public abstract partial class FiltreBase : IMyComposite, IIdentifiableModifiable, IIdentifiable, IFiltreExecutionBase,
    IMyComposite<IFiltreExecutionBase, IFiltreGroupeExecution, IReadOnlyList<IFiltreExecutionBase>>, IHeritable, ICopyable, IEnregistrable
{
    #region Les propriétés

    #region Propriété Heritage
    [ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = "$new Heritage()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
    public Heritage Heritage { get; private set; }
    #endregion

    #region Propriété GroupeParent

    [ProprieteAutomatized(Cle = "ParentGroup", CleGray = "GroupeParent", ValeurParDefaut = "")]
    public string? GroupeParent { get; private set; }

    #endregion

    #region Property Parent
    /// <summary>
    /// Backing field for the parent group object; it is not persisted, and Initialiser does not
    /// reset it.
    /// </summary>
    private FiltreGroupe? mParent;

    [ProprieteAutomatized(IsPersistant = false, IsInitialiser = false, Cle = "")]
    public FiltreGroupe? Parent
    {
        get
        {
            return mParent;
        }
        set
        {
            mParent = value;
            // Keeps the persisted string in step with the object: a parent whose Identifiant is
            // "G1" gives GroupeParent "G1", and a null parent gives an empty string.
            GroupeParent = value != null ? value.Identifiant : string.Empty;
        }
    }
    IMyGroupe? IMyComposite.Parent => Parent;
    #endregion

    #region Propriété Identifiant

    [ProprieteAutomatized(IsInitialiser = false, Cle = "ID", CleGray = "Nom", ValeurParDefaut = "")]
    public string Identifiant { get; private set; }

    /// <summary>
    /// The setter is private, so code outside the class can change the identifier only through this
    /// interface.
    /// </summary>
    void IIdentifiableModifiable.SetIdentifiant(string _identifiant)
    {
        Identifiant = _identifiant;
    }

    #endregion

    #region propriété : IsNot

    private bool mIsNot;

    [ProprieteAutomatized(Cle = "IsNot", ValeurParDefaut = false)]
    public bool IsNot
    {
        get
        {
            return mIsNot;
        }
        set
        {
            mIsNot = value;
        }
    }

    #endregion


    #endregion


    #region Constructeurs

    protected FiltreBase() : this(string.Empty, null)
    {
    }

    /// <summary>
    /// Initialiser runs before id and parent are assigned. Because it is virtual, a subclass
    /// override runs here, before that subclass's own constructor body.
    /// </summary>
    protected FiltreBase(string id, FiltreGroupe? parent)
    {
        Initialiser();
        Identifiant = id;
        Parent = parent;
    }
    #endregion



    #region MyPersistance interface
    #region Propriété fonctionnelle
    IFiltreGroupeExecution? IMyComposite<IFiltreExecutionBase, IFiltreGroupeExecution, IReadOnlyList<IFiltreExecutionBase>>.Parent
            => Parent;
    #endregion

    #region Private fonction

    private void EnregistrerPrivate(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        if (args != EnumEnregistrerArgs.SavePourCacheListFiltre) // Si c'est sauver pour la cache, pas besoin de sauvegarder l'heritage
            groupe.AjouterIEnregistrable(args, Heritage);
    }
    private RetourAvecListErreur ChargerPrivate(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        RetourAvecListErreur retour = new();
        if (args != EnumEnregistrerArgs.SavePourCacheListFiltre) // Si c'est sauver pour la cache, pas besoin de charger l'heritage
            retour.AddRange(groupe.ChargerIEnregistrable(false, args, Heritage));

        return retour;
    }



    #endregion

    #region IMyPersitance method
    public virtual RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        // Resets Heritage, GroupeParent and IsNot first, so any key missing from the group leaves
        // the default rather than a leftover value.
        Initialiser();
        RetourAvecListErreur retour = new RetourAvecListErreur();

        // Only the parent's identifier string is restored; the Parent object is not set here.
        GroupeParent = groupe.GetProprieteAndRemove(ProprietesFiltreGroupe.PARENT, ProprietesGrayFiltreGroupe.PARENT, string.Empty);
        Identifiant = groupe.GetProprieteAndRemove(ProprietesFiltreGroupe.ID, ProprietesGrayFiltreGroupe.ID, string.Empty);

        // IsNot has no alternate key, so only the main key is read, with false as default.
        IsNot = groupe.GetProprieteAndRemove(ProprietesFiltreBase.ISNOT, null, false);

        RetourAvecListErreur retourPrivate = ChargerPrivate(groupe, args, isChargerDepuisGray);
        // Heritage errors are merged only when that load failed.
        if (!retourPrivate.IsOperationReussie)
            retour.AddRange(retourPrivate);

        return retour;
    }

    public virtual void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        // Writes the same keys and defaults that Charger reads, so a save followed by a load
        // restores these fields.
        groupe.AjouterValeur(GroupeParent, ProprietesFiltreGroupe.PARENT, string.Empty);
        groupe.AjouterValeur(Identifiant, ProprietesFiltreGroupe.ID, string.Empty);

        groupe.AjouterValeur(IsNot, ProprietesFiltreBase.ISNOT, false);
        EnregistrerPrivate(groupe, args);
    }
    #endregion


    #endregion

    #region Interface ICopyable

    public virtual void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        // Throws InterneException when the source is not a FiltreBase.
        FiltreBase? filtreACopier = elementACopier as FiltreBase ??
            throw new InterneException( $"Can not copy {elementACopier.GetType()} in " + this.GetType());

        Heritage.Copy(filtreACopier.Heritage, copyArgs);
        GroupeParent = filtreACopier.GroupeParent;
        // The Parent setter overwrites the GroupeParent copied just above with the copied parent's
        // Identifiant, or with an empty string when that parent is null.
        Parent = filtreACopier.Parent;

        Identifiant = filtreACopier.Identifiant;
        IsNot = filtreACopier.IsNot;
    }
    #endregion


    #region Méthode virtual protected

    /// <summary>
    /// Identifiant and mParent are left untouched. The constructor sets them afterwards, and
    /// Charger loads Identifiant itself.
    /// </summary>
    protected virtual void Initialiser()
    {
        Heritage = new Heritage();
        GroupeParent = string.Empty;

        mIsNot = false;
    }
    #endregion

    #region Autre 
    /// <summary>
    /// Key naming the class for persistence; FiltreGroupe overrides it with its own key.
    /// </summary>
    public virtual string Cle
    {
        get
        {
            return ClasseAssociative.NOM;
        }
    }
    #endregion
}
