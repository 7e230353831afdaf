using System;
using System.Collections.Generic;
using MyBuilder.Engine.MyEnum;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.Interface;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace VelmeRex.BI.Classe
{
  /// <summary>
  /// The attribute's key is "TrendLayout" while Cle returns "ThresholdLayout"; both strings are
  /// kept as they are.
  /// </summary>
  [ClasseAutomatized(Cle = "TrendLayout", HasPostCharger = true, HasPreCharger = true)]
  public sealed class MiseEnFormeTendance : IMiseEnFormeTendance, IEnregistrable, ICopyable
  {
    private CouleurNuancier _CouleurParDefaut;
    private bool _IsActif;
    private double _Seuil;
    private CouleurNuancier _Couleur;
    private EnumMiseEnFormeKPI _ApplicationMiseEnForme;

    /// <summary>
    /// Used only by CreerInstance; in that case _CouleurParDefaut and Couleur stay null until a
    /// copy or load sets them.
    /// </summary>
    private MiseEnFormeTendance() => this.Initialiser();

    internal MiseEnFormeTendance(CouleurNuancier couleurParDefaut)
      : this()
    {
      this._CouleurParDefaut = couleurParDefaut;
      // Couleur starts as a clone, so editing it leaves the default untouched and Enregistrer can
      // still tell whether it differs.
      this.Couleur = Cloneur.Cloner<CouleurNuancier>(this._CouleurParDefaut);
    }

    [ProprieteAutomatized(Cle = "IsActive", ValeurParDefaut = false)]
    public bool IsActif
    {
      get => this._IsActif;
      set => this._IsActif = value;
    }

    [ProprieteAutomatized(Cle = "Threshold", ValeurParDefaut = 0.0)]
    public double Seuil
    {
      get => this._Seuil;
      set => this._Seuil = value;
    }

    [ProprieteAutomatized(Cle = "SelectedColorChart", IsInitialiser = false, ConditionEnregistrer = "!Couleur.Equals(_CouleurParDefaut)", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
    public CouleurNuancier Couleur
    {
      get => this._Couleur;
      set => this._Couleur = value;
    }

    [ProprieteAutomatized(Cle = "ApplyTarget", ValeurParDefaut=EnumMiseEnFormeKPI.CarteSimple, IsToujoursEnregistrer = true, ConditionCharger = "false")]
    public EnumMiseEnFormeKPI ApplicationMiseEnForme
    {
      get => this._ApplicationMiseEnForme;
      set => this._ApplicationMiseEnForme = value;
    }

    /// <summary>
    /// Runs after the generic load of Couleur, and replaces Couleur only when the group still holds
    /// "SelectedColorChart".
    /// </summary>
    private RetourAvecListErreur PostCharger(
      GroupePersistantDico groupe,
      EnumEnregistrerArgs args,
      bool isChargerDepuisGray)
    {
      RetourAvecListErreur avecListErreur = new RetourAvecListErreur();
      this.ChargerCouleur(groupe);
      return avecListErreur;
    }

    /// <summary>
    /// Older groups hold the target under "ApplicationKPI" with a default of Texte. Newer ones use
    /// "ApplyTarget" with a default of CarteSimple. The older key is read only when the newer one
    /// is absent.
    /// </summary>
    private RetourAvecErreur PreCharger(
      GroupePersistantDico groupe,
      EnumEnregistrerArgs args,
      bool isChargerDepuisGray)
    {
      if (!groupe.Contains("ApplyTarget"))
        this.ApplicationMiseEnForme = groupe.GetProprieteAndRemove<EnumMiseEnFormeKPI>("ApplicationKPI", EnumMiseEnFormeKPI.Texte);
      else
        this.ApplicationMiseEnForme = groupe.GetProprieteAndRemove<EnumMiseEnFormeKPI>("ApplyTarget", EnumMiseEnFormeKPI.CarteSimple);
      return RetourAvecErreur.OperationReussie;
    }

    internal void ChargerCouleur(GroupePersistantDico groupe)
    {
      if (!groupe.Contains("SelectedColorChart"))
        return;
#if MIGRATION_COULEURS_V5
      this.Couleur = groupe.GetProprieteAndRemove<CouleurNuancier, IdentifiantCouleur>("SelectedColorChart", this._CouleurParDefaut, (Func<int, IdentifiantCouleur>) (index => ClasseHelper.GetNewInstanceByType<IdentifiantCouleur>()));
#endif
    }

    public ICopyable CreerInstance() => (ICopyable) new MiseEnFormeTendance();

    public RetourAvecListErreur Charger(
      GroupePersistantDico groupe,
      EnumEnregistrerArgs args,
      bool isChargerDepuisGray)
    {
      // PreCharger must run before the other reads, because it removes the target key from the
      // group and decides which default applies.
      this.Initialiser();
      RetourAvecListErreur avecListErreur = new RetourAvecListErreur();
      RetourAvecErreur retourPreCharger = this.PreCharger(groupe, args, isChargerDepuisGray);
      if (!((RetourAvecErreurBase) retourPreCharger).IsOperationReussie)
      {
        avecListErreur.Add(retourPreCharger);
        return avecListErreur;
      }
      this.IsActif = groupe.GetProprieteAndRemove<bool>("IsActive", defaultValue: false);
      // "Threshold" is read with no explicit default, which differs from the explicit 0.0 given in
      // the attribute.
      this.Seuil = groupe.GetProprieteAndRemove<double>("Threshold");
      groupe.ChargerIEnregistrable(isChargerDepuisGray, args, (IEnregistrable) this.Couleur, "SelectedColorChart");
      RetourAvecListErreur retourPostCharger = this.PostCharger(groupe, args, isChargerDepuisGray);
      if (!retourPostCharger.IsOperationReussie)
        avecListErreur.AddRange((IEnumerable<RetourAvecErreur>) retourPostCharger);
      return avecListErreur;
    }

    public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
      groupe.AjouterValeur<bool>(this.IsActif, "IsActive", false);
      groupe.AjouterValeur<double>(this.Seuil, "Threshold");
      // The colour is written only when it differs from the default, so an unchanged colour leaves
      // no "SelectedColorChart" key. ChargerCouleur then keeps the default.
      if (!this.Couleur.Equals((object) this._CouleurParDefaut))
        groupe.AjouterIEnregistrable(args, (IEnregistrable) this.Couleur, true, "SelectedColorChart");
      groupe.AjouterValeur<EnumMiseEnFormeKPI>(this.ApplicationMiseEnForme, "ApplyTarget");
    }

    public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
      if (!(elementACopier is MiseEnFormeTendance miseEnForme))
        throw new InterneException(Langue.NameSpace_InterneException + elementACopier.GetType().ToString() + Langue.NameSpace_InterneExceptionPasse + this.GetType().ToString());
      this.IsActif = miseEnForme.IsActif;
      this.Seuil = miseEnForme.Seuil;
      // When a colour object exists, copies into it instead of swapping the reference, so the object
      // cloned at construction stays in place.
      if (this.Couleur == null)
      {
        this._CouleurParDefaut = miseEnForme._CouleurParDefaut;
        this.Couleur = Cloneur.Cloner<CouleurNuancier>(miseEnForme.Couleur);
      }
      else
        this.Couleur.Copy((ICopyable) miseEnForme.Couleur, copyArgs);
      this.ApplicationMiseEnForme = miseEnForme.ApplicationMiseEnForme;
    }

    private void Initialiser()
    {
      this.IsActif = false;
      this.Seuil = 0.0;
      this.ApplicationMiseEnForme = EnumMiseEnFormeKPI.CarteSimple;
    }

    public string Cle => "ThresholdLayout";
  }
}
