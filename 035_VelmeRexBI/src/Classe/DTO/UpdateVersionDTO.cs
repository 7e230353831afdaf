/*
 * Carries a flag, a text and an integer id, stored under the keys that GetCle returns for IsNew,
 * Update and ExecutionId. Charger resets them to false, "" and 0, then reads each from a
 * GroupePersistantDico. Enregistrer writes them under the same keys with the same defaults, and
 * Copy takes all three from another UpdateVersionDTO.
 */
using System.Runtime.Serialization;


using MyCore.FW.Interface;
using MyCore.FW.Classe;

using MyPersistance.FW.Persistance.Interface;
using MyPersistance.FW.Persistance.Classe;

using MyKernel.BI.BI.Classe;

using MyKernel.BI.BI.Interface;
using MyKernel.BI.Attribut;

using MyException.FW.Classe;

namespace VelmeRex.BI.Classe.DTO
{
  [ClasseAutomatized(Cle = "UpdateVersion")]
  [DataContract]
  public sealed class UpdateVersionDTO : ICopyable, IEnregistrable
  {
    #region Constructeur

    public UpdateVersionDTO()
    {
      Initialiser();
    }

    #endregion

    #region Prop publiques

    [DataMember(Name = "isNew")]
    [ProprieteAutomatized(Cle = "isNew", ValeurParDefaut = false)]
    public bool IsNew { get; set; }

    [DataMember(Name = "update")]
    [ProprieteAutomatized(Cle = "update", ValeurParDefaut = "")]
    public string Update { get; set; }

    /// <summary>
    /// Zero is the default in the attribute, in Initialiser, and in Charger and Enregistrer.
    /// </summary>
    [DataMember(Name = "executionId")]
    [ProprieteAutomatized(Cle = "executionId", ValeurParDefaut = 0)]
    public int ExecutionId { get; set; }


    #endregion

    #region Methode IEnregistrable

    #region ICopyable

    /// <inheritdoc cref="ICopyable.CreerInstance"/>
    public ICopyable CreerInstance()
    {
      return new UpdateVersionDTO();
    }

    #endregion

    #region IEnregistrable



    /// <inheritdoc cref="IEnregistrable.Charger"/>
    public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
      // Resetting first means any key missing from the group leaves its default instead of data
      // from an earlier load.
      Initialiser();
      RetourAvecListErreur ret = new();




      IsNew = groupe.GetProprieteAndRemove(ClasseAutomatized<UpdateVersionDTO>.GetCle(x => x.IsNew), null, false);

      Update = groupe.GetProprieteAndRemove(ClasseAutomatized<UpdateVersionDTO>.GetCle(x => x.Update), null, "");

      ExecutionId = groupe.GetProprieteAndRemove(ClasseAutomatized<UpdateVersionDTO>.GetCle(x => x.ExecutionId), null, 0);

      return ret;
    }

    /// <inheritdoc cref="IEnregistrable.Enregistrer"/>
    public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {

      groupe.AjouterValeur(IsNew, ClasseAutomatized<UpdateVersionDTO>.GetCle(x => x.IsNew), false);
      groupe.AjouterValeur(Update, ClasseAutomatized<UpdateVersionDTO>.GetCle(x => x.Update), "");
      groupe.AjouterValeur(ExecutionId, ClasseAutomatized<UpdateVersionDTO>.GetCle(x => x.ExecutionId), 0);


    }


    #endregion

    /// <inheritdoc cref="ICopyable.Copy"/>
    public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
      // Gestion copie
      if (elementACopier is not UpdateVersionDTO obj)
      {
        // A source of any other type is refused with InterneException naming both runtime types,
        // before any property is touched.
        throw new InterneException("La methode Copy a ete appele avec un element de type " + elementACopier.GetType() + " alors que le type attendu etait de type " + GetType());
      }
      IsNew = obj.IsNew;
      Update = obj.Update;
      // The two value-type properties and the immutable string mean the copy shares no mutable
      // state with the source.
      ExecutionId = obj.ExecutionId;

    }

    #endregion


    private void Initialiser()
    {
      IsNew = false;
      Update = "";
      ExecutionId = 0;
    }

    /// <inheritdoc />
    public string Cle => "UpdateVersion";

  }
}
