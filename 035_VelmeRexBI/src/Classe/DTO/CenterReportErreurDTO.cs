using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Interface;
using System.Runtime.Serialization;
using MyException.FW.Classe;
using MyCore.FW.Classe;
using MyPersistance.FW.Persistance.Classe;

namespace VelmeRex.BI.Classe.DTO;

/// <summary>
/// CenterReportErreurDTO
/// </summary>
[DataContract]
[ClasseAutomatized(Cle = "CenterReportErreur")]
public sealed class CenterReportErreurDTO : CenterReportBaseDTO, ICopyable, IEnregistrable
{
    #region Constructeur
    /// <summary>
    /// Constructeur
    /// </summary>
    public CenterReportErreurDTO() => Initialiser();

    #endregion

    #region Proprietes

    /// <summary>
    /// Message d'erreur de la page 
    /// </summary>
    [DataMember(Name = "errorMessage")]
    [ProprieteAutomatized(Cle = "errorMessage", ValeurParDefaut = null)]
    public string MessageErreur { get; set; }

    #endregion

    /// <summary>
    /// Crée une nouvelle instance de l'objet 
    /// </summary>
    public override ICopyable CreerInstance() => new CenterReportErreurDTO();


    /// <summary>
    /// Charger l'élément depuis le groupe persistant
    /// </summary>
    /// <param name="groupe">Groupe persistant dico</param>
    /// <param name="args">Enregistrer args</param>
    /// <param name="isChargerDepuisGray">Mode charger tolérant</param>
    public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        // The list stays empty on success; the single field read here adds nothing to it.
        var retour = new RetourAvecListErreur();
        var chargerDefaulResultat = base.Charger(groupe, args, isChargerDepuisGray);
        if (!chargerDefaulResultat.IsOperationReussie)
        {
            // If the base load fails its result is returned unchanged and MessageErreur is not
            // read.
            return chargerDefaulResultat;
        }

        // No default is passed, matching Initialiser's null and the save call below.
        MessageErreur = groupe.GetProprieteAndRemove<string>("errorMessage");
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
        // The key "errorMessage" must match the one Charger reads, or the message is lost on
        // reload.
        groupe.AjouterValeur(MessageErreur, "errorMessage");
    }

    /// <summary>
    /// Copier un element 
    /// </summary>
    /// <param name="copyArgs">Arguement</param>
    public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        base.Copy(elementACopier, copyArgs);
        // The base copy runs before this check, so a mismatched source throws after the base state
        // is already copied.
        if (elementACopier is not CenterReportErreurDTO source)
        {
            throw new InterneException(
                "Echec de la conversion de l'élément à copier en " + elementACopier.GetType() +
                " vers " + GetType());
        }

        MessageErreur = source.MessageErreur;
    }

    /// <summary>
    /// Initialiser
    /// </summary>
    protected override void Initialiser()
    {
        base.Initialiser();
        // A page with no message is represented by null, the same state a load without an
        // "errorMessage" entry produces.
        MessageErreur = null;
    }
    
    /// <summary>
    /// Cle
    /// </summary>
    public override string Cle => "CenterReportErreur";
}
