/*
 * Adds a label and four flags (variation, difference, completion, symbol) on top of the formatting
 * data handled by MiseEnFormeDTO. Charger, Enregistrer, Copy and Initialiser each call the base
 * version first and then handle their own five properties, so the base part is processed before
 * these keys. The CLE_ constants serve both as DataMember names and as persistence keys, so the
 * serialized name and the stored key are the same string.
 */
using System.Runtime.Serialization;

using MyCore.FW.Classe;
using MyCore.FW.Interface;

using MyKernel.BI;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Attribut;

using MyException.FW.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyPersistance.FW.Persistance.Classe;

namespace VelmeRex.BI.Classe.DTO
{
  [ClasseAutomatized(Cle = "Tendance")]
  [DataContract]
  public sealed class TendanceDTO : MiseEnFormeDTO, ICopyable, IEnregistrable
  {

    #region Constructeur

    /// <summary>
    /// Initialiser is virtual, so this call runs the override below. That override resets the base
    /// part before clearing the five local properties.
    /// </summary>
    public TendanceDTO() : base()
    {
      Initialiser();
    }

    #endregion

    #region Prop publiques

    /// <summary>
    /// Shared by the DataMember name, Charger and Enregistrer. Changing it renames both the
    /// serialized field and the stored key, so it must stay in step with data already saved under
    /// it.
    /// </summary>
    public const string CLE_LIBELLE = "label";
    [DataMember(Name = CLE_LIBELLE)]
    [ProprieteAutomatized(Cle = "label", ValeurParDefaut = "")]
    public string Libelle { get; set; }

    public const string CLE_IS_VARIATION = "isVariation";
    [DataMember(Name = CLE_IS_VARIATION)]
    [ProprieteAutomatized(Cle = "isVariation", ValeurParDefaut = false)]
    public bool IsVariation { get; set; }

    public const string CLE_IS_ECART = "isDifference";
    [DataMember(Name = CLE_IS_ECART)]
    [ProprieteAutomatized(Cle = "isDifference", ValeurParDefaut = false)]
    public bool IsEcart { get; set; }

    public const string CLE_IS_COMPLETION = "isCompletion";
    [DataMember(Name = CLE_IS_COMPLETION)]
    [ProprieteAutomatized(Cle = "isCompletion", ValeurParDefaut = false)]
    public bool IsCompletion { get; set; }

    public const string CLE_IS_SYMBOLE = "isSymbol";
    [DataMember(Name = CLE_IS_SYMBOLE)]
    [ProprieteAutomatized(Cle = "isSymbol", ValeurParDefaut = false)]
    public bool IsSymbole { get; set; }

    #endregion

    #region Methode IEnregistrable

    #region ICopyable

    /// <inheritdoc cref="ICopyable.CreerInstance"/>
    public override ICopyable CreerInstance()
    {
      return new TendanceDTO();
    }

    #endregion

    #region IEnregistrable

    /// <inheritdoc cref="IEnregistrable.Charger"/>
    public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
      RetourAvecListErreur ret = new();

      // If the base load fails, its result is returned as is and none of the five local keys are
      // read, so this call leaves those properties unchanged.
      RetourAvecListErreur ret2 = base.Charger(groupe, args, isChargerDepuisGray);
      if (!ret2.IsOperationReussie)
      {
        return ret2;
      }

      // These defaults match the ones given to AjouterValeur in Enregistrer and set in
      // Initialiser: "" for the label and false for each flag.
      Libelle = groupe.GetProprieteAndRemove(CLE_LIBELLE, null, "");
      IsVariation = groupe.GetProprieteAndRemove(CLE_IS_VARIATION, null, false);
      IsEcart = groupe.GetProprieteAndRemove(CLE_IS_ECART, null, false);
      IsCompletion = groupe.GetProprieteAndRemove(CLE_IS_COMPLETION, null, false);
      IsSymbole = groupe.GetProprieteAndRemove(CLE_IS_SYMBOLE, null, false);

      return ret;
    }

    /// <inheritdoc cref="IEnregistrable.Enregistrer"/>
    public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
      // The base entries are written first, in the same order Charger reads them.
      base.Enregistrer(groupe, args);

      groupe.AjouterValeur(Libelle, CLE_LIBELLE, "");
      groupe.AjouterValeur(IsVariation, CLE_IS_VARIATION, false);
      groupe.AjouterValeur(IsEcart, CLE_IS_ECART, false);
      groupe.AjouterValeur(IsCompletion, CLE_IS_COMPLETION, false);
      groupe.AjouterValeur(IsSymbole, CLE_IS_SYMBOLE, false);
    }

    #endregion

    /// <inheritdoc cref="ICopyable.Copy"/>
    public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
      // Base properties are copied first. The check below then requires the source to be a
      // TendanceDTO and throws InterneException naming both runtime types otherwise.
      base.Copy(elementACopier, copyArgs);

      // Gestion copie
      if (elementACopier is not TendanceDTO obj)
      {
        throw new InterneException("La methode Copy a ete appele avec un element de type " + elementACopier.GetType() + " alors que le type attendu etait de type " + GetType());
      }
      Libelle = obj.Libelle;
      IsVariation = obj.IsVariation;
      IsEcart = obj.IsEcart;
      IsCompletion = obj.IsCompletion;
      IsSymbole = obj.IsSymbole;
    }

    #endregion

    /// <summary>
    /// Calls the base reset first, so the formatting part is reset before the five local properties
    /// return to "" and false.
    /// </summary>
    protected override void Initialiser()
    {
      base.Initialiser();
      Libelle = "";
      IsVariation = false;
      IsEcart = false;
      IsCompletion = false;
      IsSymbole = false;
    }

    /// <inheritdoc />
    public override string Cle => "Tendance";
  }
}
