/*
 * Models a glossary entry with a description, a name, an identifier and a list of tab identifiers.
 * It loads itself from a GroupePersistantDico, saves itself to one, and copies from another entry.
 * Initialiser sets empty strings, a new empty tab list and a fresh GUID. Charger calls Initialiser
 * before reading, so any key the group lacks keeps those starting values. The constructor that
 * takes tabs runs Initialiser through this() and then adds to the list it created.
 */
using System;
using System.Collections.Generic;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using GalroVik.FW.Interface;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace VelmeRex.BI.Classe
{
  /// <summary>
  /// The attribute key and the literal returned by Cle hold the same string, "GlossaryItem".
  /// </summary>
  [ClasseAutomatized(Cle = CLECLASSEAUTOMATIZED)]
  public class ItemGlossaire : INom, IIdentifiable, ICopyable, IEnregistrable
  {
    public const string CLECLASSEAUTOMATIZED = "GlossaryItem";
    /// <summary>
    /// Charger and Enregistrer write these keys as literals, not through these constants, so
    /// changing a constant does not change what is persisted.
    /// </summary>
    public const string DESCRIPTION = "Description";
    public const string NAME = "Name";
    public const string TABS = "Tabs";
    public const string ID = "Id";
    private string _Description;
    /// <summary>
    /// Holds tab identifiers as strings, not Onglet objects.
    /// </summary>
    private List<string> _Onglets;
    private string _Nom;
    private string _Identifiant;

    public ItemGlossaire()
    {
      this.Initialiser();
    }

    public ItemGlossaire(List<Onglet> onglets)
      : this()
    {
      // Appends each tab's Identifiant in list order to the empty list made by Initialiser; tabs
      // with Ids "A" and "B" give Onglets ["A", "B"]. A null list throws on the ForEach call.
      onglets.ForEach((Action<Onglet>) (x => this.Onglets.Add(x.Identifiant)));
    }

    [ProprieteAutomatized(Cle = "Description", ValeurParDefaut = "")]
    public string Description
    {
      get => this._Description;
      set => this._Description = value;
    }

    [ProprieteAutomatized(Cle = "Tabs", ValeurParDefaut = "$new List<string>()$", TypeDeCopie = EnumCasDeCopie.ListeDeTypeDeBase)]
    public List<string> Onglets
    {
      get => this._Onglets;
      // With a private setter, callers can change the list's contents but cannot replace the list
      // itself.
      private set => this._Onglets = value;
    }

    [ProprieteAutomatized(Cle = "Name", ValeurParDefaut = "")]
    public string Nom
    {
      get => this._Nom;
      set => this._Nom = value;
    }

    [ProprieteAutomatized(Cle = "Id", TypeDeCopie = EnumCasDeCopie.TypeDeBase, ValeurParDefaut = "$Guid.NewGuid().ToString()$")]
    public string Identifiant
    {
      get => this._Identifiant;
      // Only Initialiser, Charger and Copy assign the identifier.
      private set => this._Identifiant = value;
    }

    public virtual ICopyable CreerInstance() => (ICopyable) new ItemGlossaire();

    public virtual RetourAvecListErreur Charger(
      GroupePersistantDico groupe,
      EnumEnregistrerArgs args,
      bool isChargerDepuisGray)
    {
      // Resets every field first, so a reload never keeps values or tabs from an earlier state.
      this.Initialiser();
      RetourAvecListErreur avecListErreur = new RetourAvecListErreur();
      this.Description = groupe.GetProprieteAndRemove<string>("Description", defaultValue: string.Empty);
      // Fills the list that Initialiser just created, so it starts out empty.
      groupe.FillIListAndRemove<string>((ICollection<string>) this.Onglets, "Tabs");
      this.Nom = groupe.GetProprieteAndRemove<string>("Name", defaultValue: string.Empty);
      // When "Id" is absent, a new GUID is generated, so two loads of the same Id-less group give
      // two different identifiers.
      this.Identifiant = groupe.GetProprieteAndRemove<string>("Id", defaultValue: Guid.NewGuid().ToString());
      return avecListErreur;
    }

    public virtual void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
      groupe.AjouterValeur<string>(this.Description, "Description", string.Empty);
      groupe.AjouterFromIList((IReadOnlyCollection<string>) this.Onglets, "Tabs");
      groupe.AjouterValeur<string>(this.Nom, "Name", string.Empty);
      groupe.AjouterValeur<string>(this.Identifiant, "Id", Guid.NewGuid().ToString());
    }

    /// <summary>
    /// Like the attribute on Identifiant (TypeDeBase), this copies the identifier too, so the copy and the
    /// source share one Id. The tab list is copied into a new list, so later edits to either list
    /// do not affect the other.
    /// </summary>
    public virtual void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
      // A source of any other type raises InterneException; a null source throws on GetType().
      if (!(elementACopier is ItemGlossaire itemGlossaire))
        throw new InterneException(Langue.NameSpace_InterneException + elementACopier.GetType().ToString() + Langue.NameSpace_InterneExceptionPasse + this.GetType().ToString());
      this.Description = itemGlossaire.Description;
      this.Onglets = new List<string>((IEnumerable<string>) itemGlossaire.Onglets);
      this.Nom = itemGlossaire.Nom;
      this.Identifiant = itemGlossaire.Identifiant;
    }

    protected virtual void Initialiser()
    {
      this.Description = string.Empty;
      this.Onglets = new List<string>();
      this.Nom = string.Empty;
      // A new GUID on every call, which Charger and Copy then overwrite.
      this.Identifiant = Guid.NewGuid().ToString();
    }

    public virtual string Cle => "GlossaryItem";
  }
}
