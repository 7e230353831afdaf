/*
 * Holds the condition part of a center report: a list of condition fields, a placeholder text, a
 * name and five boolean display or selection options. Charger runs the base load and returns a
 * base failure unchanged. Otherwise it loads the field list, collecting its errors, then reads
 * each scalar under its key. Enregistrer writes the same keys in the same order. Copy copies the
 * base, checks the source type and copies every member. The defaults set in Initialiser are the
 * same ones passed to the load and save calls (empty placeholder, null name, false flags).
 */
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Interface;
using System.Runtime.Serialization;
using System.Collections.Generic;
using MyKernel.BI.BI.Helper;
using MyException.FW.Classe;
using MyCore.FW.Classe;
using MyPersistance.FW.Persistance.Classe;

namespace VelmeRex.BI.Classe.DTO;

/// <summary>
/// CenterReportCondition
/// </summary>
[DataContract]
[ClasseAutomatized(Cle = "CenterReportCondition")]
public sealed class CenterReportConditionDTO : CenterReportBaseDTO, ICopyable, IEnregistrable
{
    #region Constructeur

    /// <summary>
    /// Constructeur
    /// </summary>
    public CenterReportConditionDTO() => Initialiser();

    #endregion

    #region Proprietes

    /// <summary>
    /// Champs de condition
    /// </summary>
    [DataMember(Name = "fields")]
    [ProprieteAutomatized(Cle = "fields", ValeurParDefaut = "$_ => new CenterChampConditionDTO()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
    public List<CenterChampConditionDTO> ChampsCondition { get; set; }

    /// <summary>
    /// Filigrane
    /// </summary>
    [DataMember(Name = "placeHolder")]
    [ProprieteAutomatized(Cle = "placeHolder", ValeurParDefaut = "")]
    public string Filigrane { get; set; }

    /// <summary>
    /// Nom de la condition
    /// </summary>
    [DataMember(Name = "name")]
    [ProprieteAutomatized(Cle = "name", ValeurParDefaut = null)]
    public string NomCondition { get; set; }

    /// <summary>
    /// La condition doit forcer la selection d'une valeur 
    /// </summary>
    [DataMember(Name = "forceOneValue")]
    [ProprieteAutomatized(Cle = "forceOneValue", ValeurParDefaut = false)]
    public bool IsForcerUneValeur { get; set; }

    /// <summary>
    /// La condition peut afficher toutes les valeurs NULL
    /// </summary>
    [DataMember(Name = "showEmpty")]
    [ProprieteAutomatized(Cle = "showEmpty", ValeurParDefaut = false)]
    public bool IsAfficherVide { get; set; }

    /// <summary>
    /// La condition peut afficher toutes les valeurs
    /// </summary>
    [DataMember(Name = "showAll")]
    [ProprieteAutomatized(Cle = "showAll", ValeurParDefaut = false)]
    public bool IsAfficherTout { get; set; }

    /// <summary>
    /// La condition peut afficher le champ de recherche
    /// </summary>
    [DataMember(Name = "enableSearch")]
    [ProprieteAutomatized(Cle = "enableSearch", ValeurParDefaut = false)]
    public bool IsActiverRecherche { get; set; }

    /// <summary>
    /// La condition peut se sélectionner de manière multiple
    /// </summary>
    [DataMember(Name = "allowMultiSelection")]
    [ProprieteAutomatized(Cle = "allowMultiSelection", ValeurParDefaut = false)]
    public bool IsSelectionMultiple { get; set; }

    #endregion

    #region Methodes publiques

    /// <summary>
    /// Crée une nouvelle instance de l'objet 
    /// </summary>
    public override ICopyable CreerInstance() => new CenterReportConditionDTO();


    /// <summary>
    /// Charger l'élément depuis le groupe persistant
    /// </summary>
    /// <param name="groupe">Groupe persistant dico</param>
    /// <param name="args">Enregistrer args</param>
    /// <param name="isChargerDepuisGray">Mode charger tolérant</param>
    public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        // Only the field list adds errors here, because the scalar reads below return values and
        // not results.
        var retour = new RetourAvecListErreur();
        // Base fields load first. If they fail, that result is returned as is and no condition key
        // is read.
        var chargerDefaulResultat = base.Charger(groupe, args, isChargerDepuisGray);
        if (!chargerDefaulResultat.IsOperationReussie)
        {
            return chargerDefaulResultat;
        }


        // Every entry in "fields" is built as a new CenterChampConditionDTO through the lambda
        // before it is loaded.
        retour.AddRange(groupe.GetListAndRemove(ChampsCondition, isChargerDepuisGray, args, "fields", null, _ => new CenterChampConditionDTO()));

        // The third argument is the same default used in Enregistrer (string.Empty), matching
        // ValeurParDefaut on the property.
        Filigrane = groupe.GetProprieteAndRemove("placeHolder", null, string.Empty);
        // Called without a default argument, in line with the null default in the attribute and in
        // Initialiser.
        NomCondition = groupe.GetProprieteAndRemove<string>("name");
        // Each flag passes false as its third argument, the same false used when saving and in
        // Initialiser, so load and save agree on the default.
        IsForcerUneValeur = groupe.GetProprieteAndRemove("forceOneValue", null, false);
        IsAfficherVide = groupe.GetProprieteAndRemove("showEmpty", null, false);
        IsAfficherTout = groupe.GetProprieteAndRemove("showAll", null, false);
        IsActiverRecherche = groupe.GetProprieteAndRemove("enableSearch", null, false);
        IsSelectionMultiple = groupe.GetProprieteAndRemove("allowMultiSelection", null, false);

        return retour;
    }

    /// <summary>
    /// Enregistrer l'élément
    /// </summary>
    /// <param name="groupe">Groupe persistant dico</param>
    /// <param name="args">Enregistrer position</param>
    public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        base.Enregistrer(groupe, args);
        // The keys and defaults match Charger line by line, so a saved condition reloads with the
        // same values.
        groupe.AjouterFromList(args, ChampsCondition, "fields");
        // string.Empty here is the same default that Charger uses for "placeHolder".
        groupe.AjouterValeur(Filigrane, "placeHolder", string.Empty);
        // No default argument is given, matching the load call for "name".
        groupe.AjouterValeur(NomCondition, "name");
        groupe.AjouterValeur(IsForcerUneValeur, "forceOneValue", false);
        groupe.AjouterValeur(IsAfficherVide, "showEmpty", false);
        groupe.AjouterValeur(IsAfficherTout, "showAll", false);
        groupe.AjouterValeur(IsActiverRecherche, "enableSearch", false);       
        groupe.AjouterValeur(IsSelectionMultiple, "allowMultiSelection", false);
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
        if (elementACopier is not CenterReportConditionDTO source)
        {
            throw new InterneException(
                "Echec de la conversion de l'élément à copier en " + elementACopier.GetType() +
                " vers " + GetType());
        }

        // Copies into the list created by Initialiser. The strings that follow are immutable in
        // .NET, so both instances can hold the same reference without a change on one reaching the
        // other.
        ChampsCondition.CopyList(source.ChampsCondition, copyArgs);
        Filigrane = source.Filigrane;
        NomCondition = source.NomCondition;
        IsForcerUneValeur = source.IsForcerUneValeur;
        IsAfficherVide = source.IsAfficherVide;
        IsAfficherTout = source.IsAfficherTout;
        IsActiverRecherche = source.IsActiverRecherche;
        IsSelectionMultiple = source.IsSelectionMultiple;
    }
    /// <summary>
    /// Initialiser
    /// </summary>
    protected override void Initialiser()
    {
        // These defaults must stay equal to the ones passed in Charger and Enregistrer, or a fresh
        // instance and a reloaded one would differ.
        base.Initialiser();
        ChampsCondition = new List<CenterChampConditionDTO>();
        Filigrane = string.Empty;
        NomCondition = null;
        IsForcerUneValeur = false;
        IsAfficherVide = false;
        IsAfficherTout = false;
        IsActiverRecherche = false;
        IsSelectionMultiple = false;
    }

    /// <summary>
    /// Cle
    /// </summary>
    public override string Cle => "CenterReportCondition";
    #endregion
}
