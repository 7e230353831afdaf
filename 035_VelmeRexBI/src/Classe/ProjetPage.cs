/*
 * Models a project that extends the kernel Projet with a dashboard list, a palettes manager and a
 * theme built on that palettes manager. Loading runs the base load first, then the palettes under
 * "Palettes", then the theme under "ThemeProject". Finally PostCharger tells the theme its owner
 * has finished loading. Saving and copying follow the same order: base, palettes, theme. The class
 * also serves as the dashboard identifier generator with the fixed prefix "BLSI", and finds
 * dashboards by identifier or by full name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelmeRex.BI.Classe.Theme;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace VelmeRex.BI.Classe
{
  [ClasseAutomatized(Cle = "Project", HasPostCharger = true)]
  public partial class ProjetPage : MyKernel.BI.BI.Classe.Projet, IGenerateurIdentifiant<DashboardBase>, ICopyable, IEnregistrable
  {
    /// <summary>
    /// Readonly and exposed as-is by Dashboards, so callers add to and remove from this same list.
    /// </summary>
    private readonly List<DashboardBase> _Dashboards = new List<DashboardBase>();
    private PalettesManager _PalettesManager;
    /// <summary>
    /// The theme is built on this project's PalettesManager, so Initialiser creates the two
    /// together and Copy copies into both objects without replacing either.
    /// </summary>
    private ThemeProjet _Theme;

    /// <summary>
    /// Calls Initialiser directly; CreerInstance uses this constructor.
    /// </summary>
    internal ProjetPage() => this.Initialiser();

    public ProjetPage(EnumProduit produit)
      : base(produit)
    {
    }

    public List<DashboardBase> Dashboards => this._Dashboards;

    [ProprieteAutomatized(Cle = "Palettes", TypeDeCopie = EnumCasDeCopie.TypeDObjet, ValeurParDefaut = "$new PalettesManager()$")]
    public PalettesManager PalettesManager
    {
      get => this._PalettesManager;
      private set => this._PalettesManager = value;
    }

    [ProprieteAutomatized(Cle = "ThemeProject", TypeDeCopie = EnumCasDeCopie.TypeDObjet, ValeurParDefaut = "$new ThemeProjet(PalettesManager)$")]
    public ThemeProjet Theme
    {
      get => this._Theme;
      private set => this._Theme = value;
    }

    /// <summary>
    /// Searches the sequence that EnumererDashboardBase yields over the dashboard list.
    /// </summary>
    public DashboardBase GetByIdentifiant(string id, DashboardBase type) => this._Dashboards.EnumererDashboardBase().GetByIdentifiant<DashboardBase>(id);

    public DashboardBase GetByNomComplet(string nomComplet) => this._Dashboards.EnumererDashboardBase().FirstOrDefault<DashboardBase>((Func<DashboardBase, bool>) (x => x.NomComplet == nomComplet));

    /// <summary>
    /// The identifier wins: if one dashboard's Id is "X" and another's full name is "X", the lookup
    /// returns the first.
    /// </summary>
    public DashboardBase GetByIdentifiantOuNomComplet(string idOuNomComplet) => this.GetByIdentifiant(idOuNomComplet, (DashboardBase) null) ?? this.GetByNomComplet(idOuNomComplet);

    /// <summary>
    /// Every dashboard type gets the same prefix.
    /// </summary>
    public string GetPrefixeIdentifiant(DashboardBase type) => "BLSI";

    private RetourAvecListErreur PostCharger()
    {
      RetourAvecListErreur avecListErreur = new RetourAvecListErreur();
      // Needs PalettesManager already loaded, which Charger does before it calls PostCharger.
      this.Theme.OwnerChargementFini(this.PalettesManager);
      return avecListErreur;
    }

    public override ICopyable CreerInstance() => (ICopyable) new ProjetPage();

    public override RetourAvecListErreur Charger(
      GroupePersistantDico groupe,
      EnumEnregistrerArgs args,
      bool isChargerDepuisGray)
    {
      RetourAvecListErreur avecListErreur = new RetourAvecListErreur();
      RetourAvecListErreur retourAvecListErreur = base.Charger(groupe, args, isChargerDepuisGray);
      // A failed base load returns the base errors at once, and palettes, theme and PostCharger
      // are skipped.
      if (!retourAvecListErreur.IsOperationReussie)
        return retourAvecListErreur;
      // Palettes load before the theme and PostCharger, both of which work with this
      // PalettesManager.
      groupe.ChargerIEnregistrable(isChargerDepuisGray, args, (IEnregistrable) this.PalettesManager, "Palettes");
      groupe.ChargerIEnregistrable(isChargerDepuisGray, args, (IEnregistrable) this.Theme, "ThemeProject");
      RetourAvecListErreur retourPostCharger = this.PostCharger();
      if (!retourPostCharger.IsOperationReussie)
        avecListErreur.AddRange((IEnumerable<RetourAvecErreur>) retourPostCharger);
      return avecListErreur;
    }

    public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
      base.Enregistrer(groupe, args);
      groupe.AjouterIEnregistrable(args, (IEnregistrable) this.PalettesManager, false, "Palettes");
      groupe.AjouterIEnregistrable(args, (IEnregistrable) this.Theme, false, "ThemeProject");
    }

    public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
      base.Copy(elementACopier, copyArgs);
      if (!(elementACopier is ProjetPage projetPage))
        throw new InterneException(Langue.NameSpace_InterneException + elementACopier.GetType().ToString() + Langue.NameSpace_InterneExceptionPasse + this.GetType().ToString());
      // Copies into the existing objects, so the theme keeps its link to this project's
      // PalettesManager.
      this.PalettesManager.Copy((ICopyable) projetPage.PalettesManager, copyArgs);
      this.Theme.Copy((ICopyable) projetPage.Theme, copyArgs);
    }

    protected override void Initialiser()
    {
      base.Initialiser();
      this.PalettesManager = new PalettesManager();
      // Must come after the palettes manager is created, since the theme is built on it.
      this.Theme = new ThemeProjet(this.PalettesManager);
    }

    public override string Cle => "Project";
  }
}
