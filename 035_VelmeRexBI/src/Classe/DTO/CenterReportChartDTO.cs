/*
 * Holds the chart part of a center report: three lists of chart fields (abscissa categories,
 * series, indicators) and an optional graphic-properties object, read from and written to a
 * persistent dictionary group under the keys "categories", "series", "indicators" and
 * "properties". Charger runs the base load first. It then creates ProprieteGraphique only when the
 * group holds "properties", fills the three lists, and loads the properties into that object when
 * it exists. Enregistrer writes the same keys after the base fields. Copy copies the base, checks
 * the source type, copies the lists, then hands the properties to PostCopy. Initialiser is called
 * by the constructor and leaves the lists empty and the properties null.
 */
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Interface;
using System.Runtime.Serialization;
using System.Collections.Generic;
using MyKernel.BI.BI.Helper;
using System;
using MyException.FW.Classe;
using MyCore.FW.Classe;
using MyPersistance.FW.Persistance.Classe;

namespace VelmeRex.BI.Classe.DTO;

/// <summary>
/// Chart
/// </summary>
[DataContract]
[ClasseAutomatized(Cle = "CenterReportChart", HasPreCharger = true, HasPostCopy = true)]
public sealed class CenterReportChartDTO : CenterReportBaseDTO, ICopyable, IEnregistrable
{
    #region Constructeur

    /// <summary>
    /// Constructeur
    /// </summary>
    public CenterReportChartDTO() => Initialiser();

    #endregion

    #region Proprietes

    /// <summary>
    /// Champ de l'abscisse
    /// </summary>
    [DataMember(Name = "categories")]
    [ProprieteAutomatized(Cle = "categories", ValeurParDefaut = "$_ => new CenterChampChartDTO()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
    public List<CenterChampChartDTO> ChampsAbscisse { get; set; }

    /// <summary>
    /// Liste des champs des series
    /// </summary>
    [DataMember(Name = "series")]
    [ProprieteAutomatized(Cle = "series", ValeurParDefaut = "$_ => new CenterChampChartDTO()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
    public List<CenterChampChartDTO> ChampsSeries { get; set; }

    /// <summary>
    /// Liste des champs des indicateurs
    /// </summary>
    [DataMember(Name = "indicators")]
    [ProprieteAutomatized(Cle = "indicators", ValeurParDefaut = "$_ => new CenterChampChartDTO()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
    public List<CenterChampChartDTO> ChampsIndicateur { get; set; }

    /// <summary>
    /// Les properties du graphique
    /// </summary>
    [DataMember(Name = "properties")]
    [ProprieteAutomatized(Cle = "properties", ValeurParDefaut = null, IsCopyable = false, TypeDeCopie = EnumCasDeCopie.TypeDObjet, ConditionCharger = "ProprieteGraphique is not null", IsToujoursEnregistrer = true)]
    public ProprieteGraphiqueCenterDTO ProprieteGraphique { get; set; }

    #endregion

    #region Methodes Prives

    /// <summary>
    /// Decides whether the properties object exists before it is loaded: a "properties" key in the
    /// group gives an empty instance to fill, and with no key the current value is left as it is.
    /// As shown, it always reports success.
    /// </summary>
    private RetourAvecErreur ChargerConditionCharger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        if (groupe.Contains("properties"))
        {
            ProprieteGraphique = new ProprieteGraphiqueCenterDTO();
        }

        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Gives this instance its own properties object when the source has one, so the two DTOs do
    /// not share it. When the source's properties are null, this instance keeps whatever it already
    /// held.
    /// </summary>
    private void PostCopy(CenterReportChartDTO source, CopyArgs copyArgs)
    {
        if (source.ProprieteGraphique != null)
        {
            this.ProprieteGraphique = new ProprieteGraphiqueCenterDTO();
            ProprieteGraphique.Copy(source.ProprieteGraphique, copyArgs);
        }
    }
    #endregion

    #region Methodes publiques

    /// <summary>
    /// Crée une nouvelle instance de l'objet 
    /// </summary>
    public override ICopyable CreerInstance() => new CenterReportChartDTO();


    /// <summary>
    /// Charger l'élément depuis le groupe persistant
    /// </summary>
    /// <param name="groupe">Groupe persistant dico</param>
    /// <param name="args">Enregistrer args</param>
    /// <param name="isChargerDepuisGray">Mode charger tolérant</param>
    public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        var retour = new RetourAvecListErreur();
        // Shared report fields load first, and a base failure is returned unchanged without
        // reading any chart key.
        var chargerDefaulResultat = base.Charger(groupe, args, isChargerDepuisGray);
        if (!chargerDefaulResultat.IsOperationReussie)
        {
            return chargerDefaulResultat;
        }

        var conditionChargerResultat = ChargerConditionCharger(groupe, args, isChargerDepuisGray);
        if (!conditionChargerResultat.IsOperationReussie)
        {
            retour.Add(conditionChargerResultat);
            return retour;
        }

        // Each list call adds its errors to retour instead of stopping, so one bad entry does not
        // block the other lists. The lambda builds a fresh CenterChampChartDTO for each entry.
        retour.AddRange(groupe.GetListAndRemove(ChampsAbscisse, isChargerDepuisGray, args, "categories", null, _ => new CenterChampChartDTO()));
        retour.AddRange(groupe.GetListAndRemove(ChampsSeries, isChargerDepuisGray, args, "series", null, _ => new CenterChampChartDTO()));
        retour.AddRange(groupe.GetListAndRemove(ChampsIndicateur, isChargerDepuisGray, args, "indicators", null, _ => new CenterChampChartDTO()));

        if (ProprieteGraphique != null)
        {
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, ProprieteGraphique, "properties");
        }

        return retour;
    }

    /// <summary>
    /// Enregistrer l'élément
    /// </summary>
    /// <param name="groupe">Groupe persistant dico</param>
    /// <param name="args">Enregistrer arg</param>
    public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        base.Enregistrer(groupe, args);
        // Uses the same keys that Charger reads, so a saved group reloads into the same lists.
        groupe.AjouterFromList(args, ChampsAbscisse, "categories");
        groupe.AjouterFromList(args, ChampsSeries, "series");
        groupe.AjouterFromList(args, ChampsIndicateur, "indicators");
        groupe.AjouterIEnregistrable(args, ProprieteGraphique, true, "properties");

    }

    /// <summary>
    /// Copier un element 
    /// </summary>
    /// <param name="copyArgs">Arguement</param>
    public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        base.Copy(elementACopier, copyArgs);
        // This check runs after base.Copy, so on a wrong type the base fields have already been
        // overwritten when the exception is thrown.
        if (elementACopier is not CenterReportChartDTO source)
        {
            throw new InterneException(
                "Echec de la conversion de l'élément à copier en " + elementACopier.GetType() +
                " vers " + GetType());
        }

        // Copies into the existing lists, which Initialiser guarantees are not null.
        ChampsAbscisse.CopyList(source.ChampsAbscisse, copyArgs);
        ChampsSeries.CopyList(source.ChampsSeries, copyArgs);
        ChampsIndicateur.CopyList(source.ChampsIndicateur, copyArgs);
        PostCopy(source, copyArgs);
    }

    /// <summary>
    /// Initialiser
    /// </summary>
    protected override void Initialiser()
    {
        base.Initialiser();
        ChampsAbscisse = new List<CenterChampChartDTO>();
        ChampsSeries = new List<CenterChampChartDTO>();
        ChampsIndicateur = new List<CenterChampChartDTO>();
        // A null value means "no properties". Charger creates the object on demand from the
        // "properties" key, and PostCopy creates it when copying from a source that has one.
        ProprieteGraphique = null;
    }

    /// <summary>
    /// Cle
    /// </summary>
    public override string Cle => "CenterReportChart";

    #endregion
}
