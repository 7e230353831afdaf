/*
 * Abstract base for diffusion items arranged in a tree of DiffusionGroupe parents. It gives each
 * item a name, a description, extension info, a collaborative container and an inheritance save
 * level. The path helpers walk up the Parent links to build folder paths and full names. Charger
 * and Enregistrer persist only Description and InfoExtension, so the name and parent are neither
 * read nor written here. Derived classes must supply CreerInstance and Cle.
 */
using System;
using System.Collections.Generic;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyFile.Data.Helper;
using GalroVik.FW.Interface;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyMessenger.BI.BI.Classe
{
  [ClasseAutomatized(InitialiserAuCharger = false)]
  public abstract partial class DiffusionBase : IMyComposite<DiffusionBase, DiffusionGroupe, List<DiffusionBase>>, IMyComposite, IProgrammable, IEnregistrable, IIdentifiable, INom, ICopyable, ICollaboratif, IInfoExtension, IEnregistrerHeritage, IChargerHeritable, INomComplet
  {
    private string name;
    private string description;
    private string identifier;
    private InfoExtension extensionInfo;
    private DiffusionGroupe parentGroup;
    /// <summary>
    /// Created once in the constructor and never replaced; Copy fills this same instance.
    /// </summary>
    private readonly ConteneurCollaboratif collaboratifContainer;
    /// <summary>
    /// Starts at -1 until SetNiveauAEnregistrer or the property setter assigns a level.
    /// </summary>
    private int heritageLevel = -1;

    /// <summary>
    /// Initialiser runs before collaboratifContainer is assigned, so an override of Initialiser
    /// called from here sees Collaboratif as null. Because Initialiser is virtual, a derived
    /// override runs before the derived constructor body.
    /// </summary>
    protected DiffusionBase()
    {
      this.Initialiser();
      this.collaboratifContainer = new ConteneurCollaboratif();
    }

    protected DiffusionBase(string nom, DiffusionGroupe parent)
      : this()
    {
      this.Nom = nom;
      this.Parent = parent;
    }

    public abstract ICopyable CreerInstance();

    public abstract string Cle { get; }

    /// <summary>
    /// Public entry point to the virtual Initialiser, so a reset through it also runs any derived
    /// override.
    /// </summary>
    public void InitialiserHeritable()
    {
      this.Initialiser();
    }

    public EnumTypeProgramme TypeProgramme
    {
      get
      {
        return EnumTypeProgramme.Diffusion;
      }
    }

    /// <summary>
    /// Not persisted and not reset by Initialiser; a reload through Charger leaves the current name
    /// unchanged.
    /// </summary>
    [ProprieteAutomatized(IsPersistant = false, IsInitialiser = false)]
    
    public string Nom
    {
      get
      {
        return this.name;
      }
      set
      {
        this.name = value;
      }
    }

    [ProprieteAutomatized(Cle = "Description", IsAvecRetourChariot = true, ValeurParDefaut = null)]
    
    public string Description
    {
      get
      {
        return this.description;
      }
      set
      {
        this.description = value;
      }
    }

    /// <summary>
    /// Only derived classes can set it, through the protected setter; Copy does not carry it over.
    /// </summary>
    public virtual string Identifiant
    {
      get
      {
        return this.identifier;
      }
      protected set
      {
        this.identifier = value;
      }
    }

    [ProprieteAutomatized(Cle = "InfoExtension", ValeurParDefaut = "$new InfoExtension()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
    
    public InfoExtension InfoExtension
    {
      get
      {
        return this.extensionInfo;
      }
      set
      {
        this.extensionInfo = value;
      }
    }

    [ProprieteAutomatized(IsPersistant = false, IsInitialiser = false, Cle = "Parent", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
    
    public DiffusionGroupe Parent
    {
      get
      {
        return this.parentGroup;
      }
      set
      {
        this.parentGroup = value;
      }
    }

    #region Implementation of IMyComposite

    IMyGroupe IMyComposite.Parent
    {
      get
      {
        return Parent;
      }
    }

    #endregion
    
    /// <summary>
    /// Walks the Parent links up to the root, inserting each name at the front so the root comes
    /// first. Example: an item under B, where B sits under root A, collects [A, B] and combines
    /// them. An item with no parent combines an empty array. The item's own name is never part of
    /// the result.
    /// </summary>
    public string GetPathDossier()
    {
      DiffusionGroupe diffusionGroupe = this.Parent;
      List<string> list = new List<string>();
      for (; diffusionGroupe != null; diffusionGroupe = diffusionGroupe.Parent)
        list.Insert(0, diffusionGroupe.Nom);
      return PathHelper.Combiner(list.ToArray());
    }

    /// <summary>
    /// Places the given name inside this item's folder path, so NomComplet for an item C in the
    /// example above combines A, B and C.
    /// </summary>
    public string GenererNomComplet(string nom)
    {
      return PathHelper.Combiner(this.GetPathDossier(), nom);
    }

    public string NomComplet
    {
      get
      {
        return this.GenererNomComplet(this.Nom);
      }
    }

    public string GetPathParent()
    {
      return this.GetPathDossier();
    }

    /// <summary>
    /// Yields this item's name appended to each path the parent yields; an item without a parent
    /// yields only its own name. Unlike GetPathDossier, the result includes the item itself. The
    /// walk is lazy and runs again on each enumeration.
    /// </summary>
    public IEnumerable<string> GetParents()
    {
      if (this.Parent != null)
      {
        foreach (string parentPath in this.Parent.GetParents())
        {
          yield return MyFile.Data.Helper.PathHelper.Combiner(parentPath,this.Nom);
        }
      }
      else
      {
        yield return this.Nom;
      }
    }

    [ProprieteAutomatized(IsPersistant = false, IsInitialiser = false, ValeurParDefaut = "$new ConteneurCollaboratif<Modele>(this)$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
    
    public ConteneurCollaboratif Collaboratif
    {
      get
      {
        return this.collaboratifContainer;
      }
    }

    public int NiveauHeritageAEnregistrer
    {
      get
      {
        return this.heritageLevel;
      }
      set
      {
        this.heritageLevel = value;
      }
    }

    public void SetNiveauAEnregistrer(int niveau)
    {
      this.NiveauHeritageAEnregistrer = niveau;
    }

    /// <summary>
    /// Does not call Initialiser, in line with InitialiserAuCharger = false, so any field not read
    /// here keeps its value. Description goes through OterDiese on load, the counterpart of
    /// AjouterDiese in Enregistrer. InfoExtension is loaded into the existing instance, which
    /// Initialiser must already have created.
    /// </summary>
    public virtual RetourAvecListErreur Charger(
      GroupePersistantDico groupe,
      EnumEnregistrerArgs args,
      bool isChargerDepuisGray)
    {
      RetourAvecListErreur retour = new RetourAvecListErreur();
      this.Description = groupe.GetProprieteAndRemove("Description", (string) null, (string) null, (Func<string, string>) null).OterDiese();
      groupe.ChargerIEnregistrable(isChargerDepuisGray, args, (IEnregistrable) this.InfoExtension, "InfoExtension");
      return retour;
    }

    public virtual void Enregistrer(GroupePersistantDico groupe,EnumEnregistrerArgs args)
    {
      groupe.AjouterValeur(this.Description.AjouterDiese(), "Description");
      groupe.AjouterIEnregistrable(args, (IEnregistrable) this.InfoExtension, false, "InfoExtension");
    }

    /// <summary>
    /// Rejects anything that is not a DiffusionBase with InterneException. Name and Description are
    /// assigned directly. InfoExtension and Collaboratif are copied into this item's own instances,
    /// while Parent is shared by reference, so the copy sits under the same group object.
    /// </summary>
    public virtual void Copy(ICopyable elementACopier,CopyArgs copyArgs)
    {
      DiffusionBase diffusionBase = elementACopier as DiffusionBase;
      if (diffusionBase == null)
        throw new InterneException(string.Format("La copie d'un élément de type {0} n'est pas supportée pour un élément de type {1}", (object) elementACopier.GetType(), (object) this.GetType()));
      this.Nom = diffusionBase.Nom;
      this.Description = diffusionBase.Description;
      this.InfoExtension.Copy((ICopyable) diffusionBase.InfoExtension, copyArgs);
      this.Parent = (DiffusionGroupe) diffusionBase.Parent;
      this.Collaboratif.Copy((ICopyable)diffusionBase.Collaboratif, copyArgs);
    }

    /// <summary>
    /// Leaves Nom, Parent and Collaboratif untouched; InfoExtension gets a fresh instance, which
    /// Charger and Copy then fill.
    /// </summary>
    protected virtual void Initialiser()
    {
      this.Description = (string) null;
      this.InfoExtension = new InfoExtension();
    }
  }
}
