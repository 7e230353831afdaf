/*
 * Holds two colour strings for a dashboard theme and maps them to and from a GroupePersistantDico.
 * Charger resets both to empty strings, then reads each one under the key that
 * ClasseAutomatized.GetCle returns for its property. Enregistrer writes them under the same keys
 * with "" as the default, and Copy replaces both from another ThemeDashboardDTO.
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
  [ClasseAutomatized(Cle = "ThemeDashboard")]
  [DataContract]
  public sealed class ThemeDashboardDTO : ICopyable, IEnregistrable
  {
    #region Constructeur

    public ThemeDashboardDTO()
    {
      Initialiser();
    }

    #endregion

    #region Prop publiques

    /// <summary>
    /// The DataMember name and the ProprieteAutomatized Cle differ in case. The stored key comes
    /// from GetCle on the property in Charger and Enregistrer, not from the serialized name.
    /// </summary>
    [DataMember(Name = "actionButtonColor")]
    [ProprieteAutomatized(Cle = "ActionButtonColor", TypeDeCopie = EnumCasDeCopie.TypeDeBase, ValeurParDefaut = "")]
    public string CouleurBoutonAction { get; set; }

    [DataMember(Name = "dashboardIconColor")]
    [ProprieteAutomatized(Cle = "DashboardIconColor", TypeDeCopie = EnumCasDeCopie.TypeDeBase, ValeurParDefaut = "")]
    public string IconeTableauDeBord { get; set; }



    #endregion

    #region Methode IEnregistrable

    #region ICopyable

    /// <inheritdoc cref="ICopyable.CreerInstance"/>
    public ICopyable CreerInstance()
    {
      return new ThemeDashboardDTO();
    }

    #endregion

    #region IEnregistrable



    /// <inheritdoc cref="IEnregistrable.Charger"/>
    public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
      // Clearing first means a key missing from the group leaves an empty string, the same default
      // passed to each read below.
      Initialiser();
      RetourAvecListErreur ret = new();




      CouleurBoutonAction = groupe.GetProprieteAndRemove(ClasseAutomatized<ThemeDashboardDTO>.GetCle(x => x.CouleurBoutonAction), null, "");

      IconeTableauDeBord = groupe.GetProprieteAndRemove(ClasseAutomatized<ThemeDashboardDTO>.GetCle(x => x.IconeTableauDeBord), null, "");

      return ret;
    }

    /// <inheritdoc cref="IEnregistrable.Enregistrer"/>
    public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {

      groupe.AjouterValeur(CouleurBoutonAction, ClasseAutomatized<ThemeDashboardDTO>.GetCle(x => x.CouleurBoutonAction), "");
      groupe.AjouterValeur(IconeTableauDeBord, ClasseAutomatized<ThemeDashboardDTO>.GetCle(x => x.IconeTableauDeBord), "");


    }


    #endregion

    /// <inheritdoc cref="ICopyable.Copy"/>
    public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
      // Gestion copie
      if (elementACopier is not ThemeDashboardDTO obj)
      {
        // Any source that is not a ThemeDashboardDTO is refused with InterneException naming both
        // runtime types, and no property is changed in that case.
        throw new InterneException("La methode Copy a ete appele avec un element de type " + elementACopier.GetType() + " alors que le type attendu etait de type " + GetType());
      }
      // Strings are immutable, so assigning the references leaves the two instances independent.
      CouleurBoutonAction = obj.CouleurBoutonAction;
      IconeTableauDeBord = obj.IconeTableauDeBord;

    }

    #endregion


    private void Initialiser()
    {
      CouleurBoutonAction = "";
      IconeTableauDeBord = "";
    }

    /// <inheritdoc />
    public string Cle => "ThemeDashboard";

  }
}
