/*
 * Holds a theme's list of colours and stores it under the literal key "colors" of a
 * GroupePersistantDico. The class is not sealed and its members are virtual, so a derived theme
 * can extend loading, saving, copying and reset. Charger first replaces Couleurs with a fresh
 * empty list and then fills that list from the group, so entries from before the load never mix
 * with the loaded ones.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using VelmeRex.BI.Interface;

using MyCore.FW.Classe;
using MyCore.FW.Interface;

using MyKernel.BI;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Attribut;

using MyException.FW.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyPersistance.FW.Persistance.Classe;


using System.Runtime.Serialization;

using MyKernel.BI.BI.Interface;

namespace VelmeRex.BI.Classe.DTO
{
  [ClasseAutomatized(Cle = "Theme")]
  [DataContract]
  public class ThemeGraphiqueDTO : ICopyable, IEnregistrable
  {
    #region Constructeur

    public ThemeGraphiqueDTO() : base()
    {
      // Initialiser is virtual, so a derived class's override runs here, before the body of that
      // derived constructor.
      Initialiser();
    }

    #endregion

 #region Prop publiques

    [DataMember(Name = "colors")]
    [ProprieteAutomatized(Cle = "Colors", TypeDeCopie = EnumCasDeCopie.ListeDeTypeDeBase)]
    public List<string> Couleurs { get; set; }

    #endregion

    #region Methode IEnregistrable

    #region ICopyable

    /// <inheritdoc cref="ICopyable.CreerInstance"/>
    public virtual ICopyable CreerInstance()
    {
      return new ThemeGraphiqueDTO();
    }

    #endregion

    #region IEnregistrable


    /// <inheritdoc cref="IEnregistrable.Charger"/>
    public virtual RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
      Initialiser();
      RetourAvecListErreur ret = new();


      // Fills, in place, the list that Initialiser just created, so loading needs Couleurs to be
      // non-null at this point.
      groupe.FillIListAndRemove(Couleurs, "colors", null);

 
      return ret;
    }

    /// <inheritdoc cref="IEnregistrable.Enregistrer"/>
    public virtual void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {

      groupe.AjouterFromIList(Couleurs, "colors");


    }

 #endregion


    /// <inheritdoc cref="ICopyable.Copy"/>
    public virtual void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
      // Gestion copie
      if (elementACopier is not ThemeGraphiqueDTO obj)
      {
        throw new InterneException("La methode Copy a ete appele avec un element de type " + elementACopier.GetType() + " alors que le type attendu etait de type " + GetType());
      }
      // A new list is built so the copy and the source do not share one list; adding a colour to
      // either leaves the other unchanged.
      Couleurs = new List<string>(obj.Couleurs);
    }

    #endregion

    protected virtual void Initialiser()
    {
      Couleurs = new List<string>();
    }

    /// <inheritdoc />
    public virtual string Cle => "Theme";

  }
}
