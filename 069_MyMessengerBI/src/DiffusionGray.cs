/*
 * Stores a diffusion's settings: source path, update frequency and date, output format flags,
 * destinations (folder, mail, FTP, center file), alert cell, recipient list and creator. Charger
 * first lets the base load and stops with the base result if that fails; it then reads every field
 * with a default. Enregistrer writes the base values and then each field with the same default.
 * Initialiser resets every field to those defaults, but the constructor turns IsSpreadsheet on
 * afterwards. UpdateFrequency and TransferMode are read from keys in the Gray slot and converted
 * by ConvertFrequenceMAJ and ConvertModeTransfert.
 */
using System;
using System.Collections.Generic;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.MyEnum;
using MyMessenger.BI.BI.Classe.MigrationGray;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

[ClasseAutomatized(Cle = "DiffusionGray", IsCopyable = false)]
internal sealed partial class DiffusionGray : DiffusionGrayBase, IEnregistrable
{
  /// <summary>
  /// The Cle values in these attributes match the keys used by hand in Charger and Enregistrer, so
  /// both must change together when a key is renamed.
  /// </summary>
  [ProprieteAutomatized(Cle = "CheminSource", ValeurParDefaut = "")]
  private string SourcePath;
  /// <summary>
  /// The attribute gives an empty Cle plus a Gray key, FrequenceMAJ, with ConvertFrequenceMAJ as
  /// the converter. Charger reads it the same way, and Enregistrer writes it under the empty key.
  /// </summary>
  [ProprieteAutomatized(Cle = "", CleGray = "FrequenceMAJ", NomFonctionConvertionGrayPink = "ConvertFrequenceMAJ", ValeurParDefaut = default(EnumFrequenceMAJ))]
  private EnumFrequenceMAJ UpdateFrequency;
  [ProprieteAutomatized(Cle = "DateMAJ", ValeurParDefaut = "$new DateTime()$")]
  private DateTime UpdateDate;
  [ProprieteAutomatized(Cle = "IsTableur", ValeurParDefaut = false)]
  private bool IsSpreadsheet;
  [ProprieteAutomatized(Cle = "IsHTML", ValeurParDefaut = false)]
  private bool IsHtml;
  [ProprieteAutomatized(Cle = "IsPDF", ValeurParDefaut = false)]
  private bool IsPdf;
  [ProprieteAutomatized(Cle = "IsCSV", ValeurParDefaut = false)]
  private bool IsCsv;
  [ProprieteAutomatized(Cle = "IsTableurVide", ValeurParDefaut = false)]
  private bool IsEmptySpreadsheet;
  [ProprieteAutomatized(Cle = "IsMHT", ValeurParDefaut = false)]
  private bool IsMht;
  [ProprieteAutomatized(Cle = "IsReseauLocal", ValeurParDefaut = false)]
  private bool IsLocalNetwork;
  [ProprieteAutomatized(Cle = "DossierDestination", ValeurParDefaut = "")]
  private string DestinationFolder;
  [ProprieteAutomatized(Cle = "FichierDestination", ValeurParDefaut = "")]
  private string DestinationFile;
  [ProprieteAutomatized(Cle = "IsMail", ValeurParDefaut = false)]
  private bool IsMail;
  [ProprieteAutomatized(Cle = "SujetMail", ValeurParDefaut = "")]
  private string MailSubject;
  [ProprieteAutomatized(Cle = "CorpsMail", ValeurParDefaut = "")]
  private string MailBody;
  [ProprieteAutomatized(Cle = "IsJoindreFichier", ValeurParDefaut = false)]
  private bool IsAttachedFile;
  /// <summary>
  /// PendingFlag and ReservedText carry no attribute but are still loaded and saved by hand under
  /// their own names.
  /// </summary>
  private bool PendingFlag;
  private string ReservedText;
  [ProprieteAutomatized(Cle = "DossierFTP", ValeurParDefaut = "")]
  private string FtpFolder;
  [ProprieteAutomatized(Cle = "FichierFTP", ValeurParDefaut = "")]
  private string FtpFile;
  /// <summary>
  /// These transfer fields and the two text fields below also have no attribute, so only the
  /// explicit calls in Charger and Enregistrer persist them.
  /// </summary>
  private string TransferLabel;
  private int TransferCount;
  private EnumModeTransfert TransferMode;
  private string NotesText;
  private string AuxiliaryText;
  [ProprieteAutomatized(Cle = "IsCenter", ValeurParDefaut = false)]
  private bool IsCenter;
  [ProprieteAutomatized(Cle = "FichierCenter", ValeurParDefaut = "")]
  private string CenterFile;
  [ProprieteAutomatized(Cle = "HasAlerte", ValeurParDefaut = false)]
  private bool HasAlert;
  [ProprieteAutomatized(Cle = "FeuilleAlerte", ValeurParDefaut = "")]
  private string AlertSheet;
  [ProprieteAutomatized(Cle = "CelluleAlerte", ValeurParDefaut = "")]
  private string AlertCell;
  /// <summary>
  /// Deep-copied according to its attribute. Charger fills this list in place, so it must already
  /// exist, and Initialiser makes sure it does.
  /// </summary>
  [ProprieteAutomatized(Cle = "DestinataireList", TypeDeCopie = EnumCasDeCopie.Deep, ValeurParDefaut = null)]
  private List<string> Recipients;
  /// <summary>
  /// Defaults to null rather than empty, in Initialiser, Charger and Enregistrer alike.
  /// </summary>
  [ProprieteAutomatized(Cle = "CreateurDiffusion", ValeurParDefaut = null)]
  private string Creator;

  /// <summary>
  /// IsSpreadsheet is set after the base constructor, so it overrides the false that Initialiser
  /// writes if the base constructor runs Initialiser. A freshly built item is therefore a
  /// spreadsheet diffusion, while one reset later by Initialiser is not.
  /// </summary>
  public DiffusionGray(string nom, DiffusionGroupeGray parent)
    : base(nom, parent)
  {
    this.IsSpreadsheet = true;
  }

  public override RetourAvecListErreur Charger(
    GroupePersistantDico groupe,
    EnumEnregistrerArgs args,
    bool isChargerDepuisGray)
  {
    RetourAvecListErreur retour = new RetourAvecListErreur();
    // Base values are loaded first. If the base load fails, its result is returned and none of
    // this class's keys are read.
    RetourAvecListErreur retourBase = base.Charger(groupe, args, isChargerDepuisGray);
    if (!retourBase.IsOperationReussie)
      return retourBase;
    // Each key below is read with the same default that Initialiser assigns and Enregistrer
    // passes.
    this.SourcePath = groupe.GetProprieteAndRemove("CheminSource", (string) null, string.Empty, (Func<string, string>) null);
    // The key slot is empty and the Gray slot holds FrequenceMAJ, so the value comes from that key
    // through ConvertFrequenceMAJ, with the enum's default as fallback.
    this.UpdateFrequency = groupe.GetProprieteAndRemove<EnumFrequenceMAJ>(string.Empty, "FrequenceMAJ", default(EnumFrequenceMAJ), ConvertFrequenceMAJ);
    this.UpdateDate = groupe.GetProprieteDateTimeAndRemove("DateMAJ", (string) null, default(DateTime));
    // A stored item without IsTableur loads as false, unlike a newly constructed item.
    this.IsSpreadsheet = groupe.GetProprieteAndRemove<bool>("IsTableur", (string) null, false, (Func<string, bool>) null);
    this.IsHtml = groupe.GetProprieteAndRemove<bool>("IsHTML", (string) null, false, (Func<string, bool>) null);
    this.IsPdf = groupe.GetProprieteAndRemove<bool>("IsPDF", (string) null, false, (Func<string, bool>) null);
    this.IsCsv = groupe.GetProprieteAndRemove<bool>("IsCSV", (string) null, false, (Func<string, bool>) null);
    this.IsEmptySpreadsheet = groupe.GetProprieteAndRemove<bool>("IsTableurVide", (string) null, false, (Func<string, bool>) null);
    this.IsMht = groupe.GetProprieteAndRemove<bool>("IsMHT", (string) null, false, (Func<string, bool>) null);
    this.IsLocalNetwork = groupe.GetProprieteAndRemove<bool>("IsReseauLocal", (string) null, false, (Func<string, bool>) null);
    this.DestinationFolder = groupe.GetProprieteAndRemove("DossierDestination", (string) null, string.Empty, (Func<string, string>) null);
    this.DestinationFile = groupe.GetProprieteAndRemove("FichierDestination", (string) null, string.Empty, (Func<string, string>) null);
    this.IsMail = groupe.GetProprieteAndRemove<bool>("IsMail", (string) null, false, (Func<string, bool>) null);
    this.MailSubject = groupe.GetProprieteAndRemove("SujetMail", (string) null, string.Empty, (Func<string, string>) null);
    this.MailBody = groupe.GetProprieteAndRemove("CorpsMail", (string) null, string.Empty, (Func<string, string>) null);
    this.IsAttachedFile = groupe.GetProprieteAndRemove<bool>("IsJoindreFichier", (string) null, false, (Func<string, bool>) null);
    this.PendingFlag = groupe.GetProprieteAndRemove<bool>("PendingFlag", (string) null, false, (Func<string, bool>) null);
    this.ReservedText = groupe.GetProprieteAndRemove("ReservedText", (string) null, string.Empty, (Func<string, string>) null);
    this.FtpFolder = groupe.GetProprieteAndRemove("DossierFTP", (string) null, string.Empty, (Func<string, string>) null);
    this.FtpFile = groupe.GetProprieteAndRemove("FichierFTP", (string) null, string.Empty, (Func<string, string>) null);
    this.TransferLabel = groupe.GetProprieteAndRemove("TransferLabel", (string) null, string.Empty, (Func<string, string>) null);
    // 21 is the default here, in Enregistrer and in Initialiser, so all three must change
    // together.
    this.TransferCount = groupe.GetProprieteAndRemove<int>("TransferCount", (string) null, 21, (Func<string, int>) null);
    // Read the same way as UpdateFrequency: from the TransferMode key in the Gray slot via
    // ConvertModeTransfert, with Passif as the default.
    this.TransferMode = groupe.GetProprieteAndRemove<EnumModeTransfert>(string.Empty, "TransferMode", EnumModeTransfert.Passif, ConvertModeTransfert);
    this.NotesText = groupe.GetProprieteAndRemove("NotesText", (string) null, string.Empty, (Func<string, string>) null);
    this.AuxiliaryText = groupe.GetProprieteAndRemove("AuxiliaryText", (string) null, string.Empty, (Func<string, string>) null);
    this.IsCenter = groupe.GetProprieteAndRemove<bool>("IsCenter", (string) null, false, (Func<string, bool>) null);
    this.CenterFile = groupe.GetProprieteAndRemove("FichierCenter", (string) null, string.Empty, (Func<string, string>) null);
    this.HasAlert = groupe.GetProprieteAndRemove<bool>("HasAlerte", (string) null, false, (Func<string, bool>) null);
    this.AlertSheet = groupe.GetProprieteAndRemove("FeuilleAlerte", (string) null, string.Empty, (Func<string, string>) null);
    this.AlertCell = groupe.GetProprieteAndRemove("CelluleAlerte", (string) null, string.Empty, (Func<string, string>) null);
    // Fills the existing Recipients list in place instead of assigning a new one; Charger does not
    // reset the list beforehand.
    groupe.FillIListAndRemove(this.Recipients, "DestinataireList", (string) null);
    // The default is null, so an item stored without a creator keeps Creator null.
    this.Creator = groupe.GetProprieteAndRemove("CreateurDiffusion", (string) null, (string) null, (Func<string, string>) null);
    return retour;
  }

  public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
  {
    // Base values are written before this class's keys, in the same order that Charger reads them.
    base.Enregistrer(groupe, args);
    groupe.AjouterValeur(this.SourcePath, "CheminSource", string.Empty);
    // Written under an empty key with the enum default, matching the empty Cle in the field's
    // attribute.
    groupe.AjouterValeur<EnumFrequenceMAJ>(this.UpdateFrequency, string.Empty, default(EnumFrequenceMAJ));
    groupe.AjouterValeur<DateTime>(this.UpdateDate, "DateMAJ", default(DateTime));
    groupe.AjouterValeur<bool>(this.IsSpreadsheet, "IsTableur", false);
    groupe.AjouterValeur<bool>(this.IsHtml, "IsHTML", false);
    groupe.AjouterValeur<bool>(this.IsPdf, "IsPDF", false);
    groupe.AjouterValeur<bool>(this.IsCsv, "IsCSV", false);
    groupe.AjouterValeur<bool>(this.IsEmptySpreadsheet, "IsTableurVide", false);
    groupe.AjouterValeur<bool>(this.IsMht, "IsMHT", false);
    groupe.AjouterValeur<bool>(this.IsLocalNetwork, "IsReseauLocal", false);
    groupe.AjouterValeur(this.DestinationFolder, "DossierDestination", string.Empty);
    groupe.AjouterValeur(this.DestinationFile, "FichierDestination", string.Empty);
    groupe.AjouterValeur<bool>(this.IsMail, "IsMail", false);
    groupe.AjouterValeur(this.MailSubject, "SujetMail", string.Empty);
    groupe.AjouterValeur(this.MailBody, "CorpsMail", string.Empty);
    groupe.AjouterValeur<bool>(this.IsAttachedFile, "IsJoindreFichier", false);
    groupe.AjouterValeur<bool>(this.PendingFlag, "PendingFlag", false);
    groupe.AjouterValeur(this.ReservedText, "ReservedText", string.Empty);
    groupe.AjouterValeur(this.FtpFolder, "DossierFTP", string.Empty);
    groupe.AjouterValeur(this.FtpFile, "FichierFTP", string.Empty);
    groupe.AjouterValeur(this.TransferLabel, "TransferLabel", string.Empty);
    groupe.AjouterValeur<int>(this.TransferCount, "TransferCount", 21);
    // TransferMode is written the same way as UpdateFrequency, under an empty key with Passif as
    // the default.
    groupe.AjouterValeur<EnumModeTransfert>(this.TransferMode, string.Empty, EnumModeTransfert.Passif);
    groupe.AjouterValeur(this.NotesText, "NotesText", string.Empty);
    groupe.AjouterValeur(this.AuxiliaryText, "AuxiliaryText", string.Empty);
    groupe.AjouterValeur<bool>(this.IsCenter, "IsCenter", false);
    groupe.AjouterValeur(this.CenterFile, "FichierCenter", string.Empty);
    groupe.AjouterValeur<bool>(this.HasAlert, "HasAlerte", false);
    groupe.AjouterValeur(this.AlertSheet, "FeuilleAlerte", string.Empty);
    groupe.AjouterValeur(this.AlertCell, "CelluleAlerte", string.Empty);
    // The whole recipient list is written under DestinataireList.
    groupe.AjouterFromIList(this.Recipients, "DestinataireList");
    groupe.AjouterValeur(this.Creator, "CreateurDiffusion", (string) null);
  }

  /// <summary>
  /// Calls the base reset first, then gives each field the default that Charger and Enregistrer
  /// also use. Recipients gets a new empty list, so this item no longer refers to any earlier list
  /// object.
  /// </summary>
  protected override void Initialiser()
  {
    base.Initialiser();
    this.SourcePath = string.Empty;
    this.UpdateFrequency = default(EnumFrequenceMAJ);
    this.UpdateDate = default(DateTime);
    // False here, although the constructor sets it to true afterwards.
    this.IsSpreadsheet = false;
    this.IsHtml = false;
    this.IsPdf = false;
    this.IsCsv = false;
    this.IsEmptySpreadsheet = false;
    this.IsMht = false;
    this.IsLocalNetwork = false;
    this.DestinationFolder = string.Empty;
    this.DestinationFile = string.Empty;
    this.IsMail = false;
    this.MailSubject = string.Empty;
    this.MailBody = string.Empty;
    this.IsAttachedFile = false;
    this.PendingFlag = false;
    this.ReservedText = string.Empty;
    this.FtpFolder = string.Empty;
    this.FtpFile = string.Empty;
    this.TransferLabel = string.Empty;
    this.TransferCount = 21;
    this.TransferMode = EnumModeTransfert.Passif;
    this.NotesText = string.Empty;
    this.AuxiliaryText = string.Empty;
    this.IsCenter = false;
    this.CenterFile = string.Empty;
    this.HasAlert = false;
    this.AlertSheet = string.Empty;
    this.AlertCell = string.Empty;
    this.Recipients = new List<string>();
    this.Creator = (string) null;
  }

  /// <summary>
  /// Matches the Cle given in the ClasseAutomatized attribute.
  /// </summary>
  public override string Cle
  {
    get
    {
      return "DiffusionGray";
    }
  }
}
