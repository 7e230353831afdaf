/*
 * Holds the three colours of a waterfall theme: total, increase and decrease. Charger resets all
 * three to empty strings and reads each one under the key GetCle returns for its property.
 * Enregistrer writes them under the same keys with "" as the default, and Copy takes them from
 * another ThemeWaterfallDTO. Members are virtual so a derived theme can extend each step, and an
 * Initialiser override also runs from this constructor and from Charger.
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
  [ClasseAutomatized(Cle = "WaterfallTheme")]
  [DataContract]
  public class ThemeWaterfallDTO : ICopyable, IEnregistrable
  {
    #region Constructeur

    public ThemeWaterfallDTO() : base()
    {
      Initialiser();
    }

    #endregion

    #region Prop publiques

    /// <summary>
    /// The empty-string default appears in the attribute, in Initialiser, and in both the read and
    /// the write calls, so all four places must agree.
    /// </summary>
    [DataMember(Name = "totalColor")]
    [ProprieteAutomatized(Cle = "TotalColor", ValeurParDefaut = "")]
    public string CouleurTotal { get; set; }

    [DataMember(Name = "increaseColor")]
    [ProprieteAutomatized(Cle = "IncreaseColor", ValeurParDefaut = "")]
    public string CouleurHausse { get; set; }

    [DataMember(Name = "loweringColor")]
    [ProprieteAutomatized(Cle = "LoweringColor", ValeurParDefaut = "")]
    public string CouleurBaisse { get; set; }

    #endregion

    #region Methode IEnregistrable

    #region ICopyable

    /// <inheritdoc cref="ICopyable.CreerInstance"/>
    public virtual ICopyable CreerInstance()
    {
      return new ThemeWaterfallDTO();
    }

    #endregion

    #region IEnregistrable



    /// <inheritdoc cref="IEnregistrable.Charger"/>
    public virtual RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
      // Resetting first means a colour absent from the group ends up as "" rather than keeping a
      // previously loaded value.
      Initialiser();
      RetourAvecListErreur ret = new();




      CouleurTotal = groupe.GetProprieteAndRemove(ClasseAutomatized<ThemeWaterfallDTO>.GetCle(x => x.CouleurTotal), null, "");

      CouleurHausse = groupe.GetProprieteAndRemove(ClasseAutomatized<ThemeWaterfallDTO>.GetCle(x => x.CouleurHausse), null, "");

      CouleurBaisse = groupe.GetProprieteAndRemove(ClasseAutomatized<ThemeWaterfallDTO>.GetCle(x => x.CouleurBaisse), null, "");

      return ret;
    }

    /// <inheritdoc cref="IEnregistrable.Enregistrer"/>
    public virtual void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {

      // Uses the same keys and "" default as the reads in Charger, so the two methods must change
      // together.
      groupe.AjouterValeur(CouleurTotal, ClasseAutomatized<ThemeWaterfallDTO>.GetCle(x => x.CouleurTotal), "");
      groupe.AjouterValeur(CouleurHausse, ClasseAutomatized<ThemeWaterfallDTO>.GetCle(x => x.CouleurHausse), "");
      groupe.AjouterValeur(CouleurBaisse, ClasseAutomatized<ThemeWaterfallDTO>.GetCle(x => x.CouleurBaisse), "");


    }


    #endregion

    /// <inheritdoc cref="ICopyable.Copy"/>
    public virtual void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
      // Gestion copie
      if (elementACopier is not ThemeWaterfallDTO obj)
      {
        // The is-not test also accepts derived theme types. For those, only these three colours
        // are copied here, and any other properties depend on the derived Copy.
        throw new InterneException("La methode Copy a ete appele avec un element de type " + elementACopier.GetType() + " alors que le type attendu etait de type " + GetType());
      }
      CouleurTotal = obj.CouleurTotal;
      CouleurHausse = obj.CouleurHausse;
      CouleurBaisse = obj.CouleurBaisse;

    }

    #endregion

    protected virtual void Initialiser()
    {
      CouleurTotal = "";
      CouleurHausse = "";
      CouleurBaisse = "";
    }

    /// <inheritdoc />
    public virtual string Cle => "WaterfallTheme";

  }
}
