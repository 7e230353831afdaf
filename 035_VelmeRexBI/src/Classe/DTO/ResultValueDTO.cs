/*
 * Holds a result value with its field type and display mask, and moves them to and from a
 * GroupePersistantDico. Enregistrer writes Type and Masque as plain entries, then stores the
 * untyped Valeur through ValeurTypeeHelper so that its runtime type is saved with it. Charger
 * reverses this: it resets the object, reads Type and Masque, and only then rebuilds Valeur from
 * its typed entry. Copy transfers Type and Masque but not Valeur.
 */
using System;
using System.Runtime.Serialization;

using MyCore.FW.Classe;
using MyCore.FW.Interface;

using MyException.FW.Classe;

using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;

using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace VelmeRex.BI.Classe.DTO
{
  [ClasseAutomatized(Cle = "ResultValue", HasPostEnregistrer = true, HasPostCharger = true)]
  [DataContract]
  public sealed class ResultValueDTO : ICopyable, IEnregistrable
  {
    #region Constructeur

    public ResultValueDTO()
    {
      Initialiser();
    }

    #endregion

    #region Prop

    [DataMember(Name = "value")]
    [ProprieteAutomatized(Cle = "value", ValeurParDefaut = null, IsPersistant = false, IsCopyable = false)]

    public object Valeur { get; set; }

    [DataMember(Name = "type")]
    [ProprieteAutomatized(Cle = "type", ValeurParDefaut = EnumChamp.Texte)]

    public EnumChamp Type { get; set; }

    [DataMember(Name = "mask")]
    [ProprieteAutomatized(Cle = "mask", ValeurParDefaut = "")]

    public string Masque { get; set; }

    #endregion

    #region Methode IEnregistrable



    private void PreTraitementEnregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
      // Passes the Valeur key from GetCle together with ValeurTypeeHelper.CLE_TYPE, so the helper
      // can record the type next to the value. PostTraitementEnregistrer reads back under the same
      // key.
      ValeurTypeeHelper.AjouterValeurTypee(groupe, Valeur, ClasseAutomatized<ResultValueDTO>.GetCle(x => x.Valeur)!, ValeurTypeeHelper.CLE_TYPE);
    }

    private RetourAvecListErreur PostTraitementEnregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
      // When the group has no entry under the Valeur key, Valeur keeps the null that Initialiser
      // set at the start of Charger.
      if (groupe.Contains(ClasseAutomatized<ResultValueDTO>.GetCle(x => x.Valeur)))
      {
        ValeurTypeeHelper.ChargerValeurTypee(groupe.GetProprieteAndRemove<ValeurTypee>(ClasseAutomatized<ResultValueDTO>.GetCle(x => x.Valeur)!), groupe, out object? res);
        Valeur = res;
      }

      return new RetourAvecListErreur();
    }

    #region ICopyable

    /// <inheritdoc cref="ICopyable.CreerInstance"/>
    public ICopyable CreerInstance()
    {
      return new ResultValueDTO();
    }

    #endregion

    #region IEnregistrable

    /// <inheritdoc cref="IEnregistrable.Charger"/>
    public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
      // Resets all three properties first, so a key absent from the group leaves a default rather
      // than a value from an earlier load.
      Initialiser();
      RetourAvecListErreur ret = new();

      // Deplacé en premier pour initialiser le type du champ
      //  avant le chargement de sa valeur par defaut
      Type = groupe.GetProprieteAndRemove(ClasseAutomatized<ResultValueDTO>.GetCle(x => x.Type), null, EnumChamp.Texte);
      Masque = groupe.GetProprieteAndRemove(ClasseAutomatized<ResultValueDTO>.GetCle(x => x.Masque), null, "");

      // Runs after Type and Masque are read, so the typed value is rebuilt last. Any errors it
      // reports are merged into the result returned to the caller.
      RetourAvecListErreur ret2 = PostTraitementEnregistrer(groupe, args, isChargerDepuisGray);
      if (!ret2.IsOperationReussie)
      {
        ret.AddRange(ret2);
      }

      return ret;
    }

    /// <inheritdoc cref="IEnregistrable.Enregistrer"/>
    public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {

      groupe.AjouterValeur(Type, ClasseAutomatized<ResultValueDTO>.GetCle(x => x.Type), EnumChamp.Texte);
      groupe.AjouterValeur(Masque, ClasseAutomatized<ResultValueDTO>.GetCle(x => x.Masque), "");

      // Written after the plain entries, just as Charger reads the typed value after them.
      PreTraitementEnregistrer(groupe, args);
    }

    #endregion

    /// <inheritdoc cref="ICopyable.Copy"/>
    public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
      // Gestion copie
      if (elementACopier is not ResultValueDTO obj)
      {
        throw new InterneException("La methode Copy a ete appele avec un element de type " + elementACopier.GetType() + " alors que le type attendu etait de type " + GetType());
      }
      // Valeur is not copied, so the target keeps its own value.
      Type = obj.Type;
      Masque = obj.Masque;
    }

    #endregion

    private void Initialiser()
    {
      Valeur = null;
      Type = EnumChamp.Texte;
      Masque = "";
    }

    /// <inheritdoc />
    public string Cle => "ResultValue";

  }
}
