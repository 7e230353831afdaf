/*
 * Models a tab with a name, an identifier, row and column counts (default 7 and 12), a list of
 * Bloc objects stored under "Reports", and optional HTML text. It loads from a
 * GroupePersistantDico, saves to one, and copies from another Onglet. The IManagerReport and
 * identifier generator given at construction are kept for the tab's whole life. CreerInstance
 * passes both to the new tab, and every Bloc built during a load receives the manager. The
 * constructor runs Initialiser and then asks GenerateurIdentifiant for an identifier, which
 * Charger or Copy later replace.
 */
using System;
using System.Collections.Generic;
using MyBuilder.BI.BI.Interface;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using GalroVik.FW.Interface;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace VelmeRex.BI.Classe
{
  /// <summary>
  /// The attribute key is "Tab" while Cle returns "Onglet"; both strings are kept as they are.
  /// </summary>
  [ClasseAutomatized(Cle = CLE_TAB)]
  public sealed class Onglet : 
    INom,
    IIdentifiableModifiable,
    IIdentifiable,
    ICopyable,
    IEnregistrable
  {
    public const string CLE_TAB = "Tab";
    public const string CLE_REPORTS = "Reports";
    /// <summary>
    /// Passed to each Bloc that Charger creates, so blocks share this tab's manager.
    /// </summary>
    private readonly IManagerReport _Manager;
    private readonly IGenerateurIdentifiant<Onglet> _GenerateurIdentifiant;
    private string _Nom;
    private string _Identifiant;
    private int _Lignes;
    private int _Colonnes;
    private List<Bloc> _Blocs;
    private string _InformationHTML;

    public Onglet(IManagerReport manager, IGenerateurIdentifiant<Onglet> generateurIdentifiant)
    {
      this._Manager = manager;
      this._GenerateurIdentifiant = generateurIdentifiant;
      this.Initialiser();
      // Initialiser leaves the identifier untouched, as the attribute's IsInitialiser = false
      // marks, so the constructor assigns it after Initialiser.
      this.Identifiant = GenerateurIdentifiant.GenererIdentifiant<Onglet>(this._GenerateurIdentifiant, true, string.Empty, true);
    }

    /// <summary>
    /// Goes through the constructor, so the new tab first gets a generated identifier that Copy
    /// then overwrites with the source's.
    /// </summary>
    public ICopyable CreerInstance() => (ICopyable) new Onglet(this._Manager, this._GenerateurIdentifiant);

    [ProprieteAutomatized(Cle = "Name", ValeurParDefaut = "")]
    public string Nom
    {
      get => this._Nom;
      set => this._Nom = value;
    }

    [ProprieteAutomatized(Cle = "ID", ValeurParDefaut = "", IsInitialiser = false)]
    public string Identifiant
    {
      get => this._Identifiant;
      private set => this._Identifiant = value;
    }

    /// <summary>
    /// Explicit implementation: callers outside the class can change the identifier only through
    /// the IIdentifiableModifiable interface.
    /// </summary>
    void IIdentifiableModifiable.SetIdentifiant(string identifiant) => this.Identifiant = identifiant;

    [ProprieteAutomatized(Cle = "Rows", ValeurParDefaut = 7, IsToujoursEnregistrer = true)]
    public int Lignes
    {
      get => this._Lignes;
      set => this._Lignes = value;
    }

    [ProprieteAutomatized(Cle = "Columns", ValeurParDefaut = 12)]
    public int Colonnes
    {
      get => this._Colonnes;
      set => this._Colonnes = value;
    }

    [ProprieteAutomatized(Cle = "Reports", ValeurParDefaut = "$_ => new Bloc(_Manager)$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
    public List<Bloc> Blocs
    {
      get => this._Blocs;
      private set => this._Blocs = value;
    }

    [ProprieteAutomatized(Cle = "InformationHTML", ValeurParDefaut = null)]
    public string InformationHTML
    {
      get => this._InformationHTML;
      set => this._InformationHTML = value;
    }

    public RetourAvecListErreur Charger(
      GroupePersistantDico groupe,
      EnumEnregistrerArgs args,
      bool isChargerDepuisGray)
    {
      // Initialiser keeps the generated identifier, but the read of "ID" below replaces it, with
      // an empty string when the key is absent.
      this.Initialiser();
      RetourAvecListErreur avecListErreur = new RetourAvecListErreur();
      this.Nom = groupe.GetProprieteAndRemove<string>("Name", defaultValue: string.Empty);
      this.Identifiant = groupe.GetProprieteAndRemove<string>("ID", defaultValue: string.Empty);
      // The read defaults of 7 and 12 match the values Initialiser sets.
      this.Lignes = groupe.GetProprieteAndRemove<int>("Rows", defaultValue: 7);
      this.Colonnes = groupe.GetProprieteAndRemove<int>("Columns", defaultValue: 12);
      // Fills the fresh Blocs list from "Reports", building each entry as a new Bloc with this
      // tab's manager; errors from the blocks are added to the result.
      avecListErreur.AddRange(groupe.GetListAndRemove<Bloc>(this.Blocs, isChargerDepuisGray, args, "Reports", (Func<GroupePersistantDico, Bloc>) (x => new Bloc(this._Manager))));
      this.InformationHTML = groupe.GetProprieteAndRemove<string>("InformationHTML", defaultValue: (string) null);
      return avecListErreur;
    }

    public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
      groupe.AjouterValeur<string>(this.Nom, "Name", string.Empty);
      groupe.AjouterValeur<string>(this.Identifiant, "ID", string.Empty);
      // "Rows" is written with no default argument, while "Columns" passes 12.
      groupe.AjouterValeur<int>(this.Lignes, "Rows");
      groupe.AjouterValeur<int>(this.Colonnes, "Columns", 12);
      groupe.AjouterFromList<Bloc>(args, (IReadOnlyCollection<Bloc>) this.Blocs, "Reports");
      groupe.AjouterValeur<string>(this.InformationHTML, "InformationHTML", (string) null);
    }

    public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
      if (!(elementACopier is Onglet onglet))
        throw new InterneException(Langue.NameSpace_InterneException + elementACopier.GetType().ToString() + Langue.NameSpace_InterneExceptionPasse + this.GetType().ToString());
      this.Nom = onglet.Nom;
      this.Identifiant = onglet.Identifiant;
      this.Lignes = onglet.Lignes;
      this.Colonnes = onglet.Colonnes;
      // Copies into the existing Blocs list instead of replacing the reference, through
      // Cloneur.CopyList.
      Cloneur.CopyList<Bloc>((IList<Bloc>) this.Blocs, (IEnumerable<Bloc>) onglet.Blocs, copyArgs);
      this.InformationHTML = onglet.InformationHTML;
    }

    private void Initialiser()
    {
      this.Nom = string.Empty;
      this.Lignes = 7;
      this.Colonnes = 12;
      // A new list on every call, so Charger never appends to blocks left from an earlier load.
      this.Blocs = new List<Bloc>();
      this.InformationHTML = (string) null;
    }

    public string Cle => "Onglet";
  }
}
