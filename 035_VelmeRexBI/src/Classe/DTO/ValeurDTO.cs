/*
 * Pairs a value with foreground and background colour strings and maps them to and from a
 * GroupePersistantDico. Enregistrer writes the two colours as plain entries, then stores the
 * untyped Valeur through ValeurTypeeHelper so that its type is kept. Charger resets the object,
 * reads the colours, and rebuilds Valeur from the typed entry when one is present. Copy transfers
 * only the colours.
 */
using System;
using System.Runtime.Serialization;

using MyCore.FW.Classe;
using MyCore.FW.Interface;

using MyException.FW.Classe;

using MyKernel.BI;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;

using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace VelmeRex.BI.Classe.DTO
{
  [ClasseAutomatized(Cle = "ValueColor", HasPostEnregistrer = true, HasPostCharger = true)]
  [DataContract]
  public sealed class ValeurDTO : ICopyable, IEnregistrable
  {
    #region Constructeur

    public ValeurDTO()
    {
      Initialiser();
    }

    #endregion

    #region Prop publiques

    [DataMember(Name = "v")]
    [ProprieteAutomatized(Cle = "v", ValeurParDefaut = "$new object()$", IsCopyable = false, IsPersistant = false)]
    public object Valeur { get; set; }

    [DataMember(Name = "f")]
    [ProprieteAutomatized(Cle = "f", ValeurParDefaut = "")]
    public string Foreground { get; set; }

    [DataMember(Name = "b")]
    [ProprieteAutomatized(Cle = "b", ValeurParDefaut = "")]
    public string Background { get; set; }

    #endregion

    #region Methode IEnregistrable

    private void PreTraitementEnregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
      // Records Valeur under its GetCle key together with ValeurTypeeHelper.CLE_TYPE, so
      // PostTraitementEnregistrer can restore its runtime type.
      ValeurTypeeHelper.AjouterValeurTypee(groupe, Valeur, ClasseAutomatized<ValeurDTO>.GetCle(x => x.Valeur)!, ValeurTypeeHelper.CLE_TYPE);
    }

    private RetourAvecListErreur PostTraitementEnregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
      // If the group has no entry under the Valeur key, Valeur keeps the bare object set by
      // Initialiser, not null, so a missing value shows up as that plain instance.
      if (groupe.Contains(ClasseAutomatized<ValeurDTO>.GetCle(x => x.Valeur)))
      {
        ValeurTypeeHelper.ChargerValeurTypee(groupe.GetProprieteAndRemove<ValeurTypee>(ClasseAutomatized<ValeurDTO>.GetCle(x => x.Valeur)!), groupe, out object? res);
        Valeur = res;
      }

      return new RetourAvecListErreur();
    }

    #region ICopyable

    /// <inheritdoc cref="ICopyable.CreerInstance"/>
    public ICopyable CreerInstance()
    {
      return new ValeurDTO();
    }

    #endregion

    #region IEnregistrable

    /// <inheritdoc cref="IEnregistrable.Charger"/>
    public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
      // Resets the colours to "" and Valeur to a fresh object before anything is read.
      Initialiser();
      RetourAvecListErreur ret = new();




      Foreground = groupe.GetProprieteAndRemove(ClasseAutomatized<ValeurDTO>.GetCle(x => x.Foreground), null, "");

      Background = groupe.GetProprieteAndRemove(ClasseAutomatized<ValeurDTO>.GetCle(x => x.Background), null, "");
      // Called after the colours are read. Any errors it reports are added to the result that
      // Charger returns.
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

      groupe.AjouterValeur(Foreground, ClasseAutomatized<ValeurDTO>.GetCle(x => x.Foreground), "");
      groupe.AjouterValeur(Background, ClasseAutomatized<ValeurDTO>.GetCle(x => x.Background), "");

      // The typed value is written after the colour entries, just as Charger reads it after them.
      PreTraitementEnregistrer(groupe, args);
    }

    #endregion

    /// <inheritdoc cref="ICopyable.Copy"/>
    public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
      // Gestion copie
      if (elementACopier is not ValeurDTO obj)
      {
        throw new InterneException("La methode Copy a ete appele avec un element de type " + elementACopier.GetType() + " alors que le type attendu etait de type " + GetType());
      }
      // Valeur is not copied, so the target keeps its own value.
      Foreground = obj.Foreground;
      Background = obj.Background;
    }

    #endregion

    private void Initialiser()
    {
      Valeur = new object();
      Foreground =  "";
      Background =  "";
    }

    /// <inheritdoc />
    public string Cle => "ValueColor";


  }
}
