#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace TelbeZa.RPC {

  #region Enums
  /// <summary>
  /// Values run without gaps from 0 to 27. Because the wire carries only the number, renumbering or
  /// inserting a member would change how messages that are already encoded decode. Vide, at 0, is
  /// what an unset field of this type reads as.
  /// </summary>
  public enum EnumMessageRessourceProto {
    [pbr::OriginalName("Vide")] Vide = 0,
    [pbr::OriginalName("CreationTableTemp")] CreationTableTemp = 1,
    [pbr::OriginalName("CreationNouvelleTable")] CreationNouvelleTable = 2,
    [pbr::OriginalName("SuppressionIndexes")] SuppressionIndexes = 3,
    [pbr::OriginalName("InsertionDonnee")] InsertionDonnee = 4,
    [pbr::OriginalName("SuppressionEnregistrementsObsolete")] SuppressionEnregistrementsObsolete = 5,
    [pbr::OriginalName("SuppressionAncienneTable")] SuppressionAncienneTable = 6,
    [pbr::OriginalName("ModificationClePrimaireTable0")] ModificationClePrimaireTable0 = 7,
    [pbr::OriginalName("SuppressionAncienEnregistrements")] SuppressionAncienEnregistrements = 8,
    [pbr::OriginalName("ValidationTransaction")] ValidationTransaction = 9,
    /// <summary>
    /// The C# name is re-cased to Dw while the attribute keeps "CreationClePrimaireDW", so JSON
    /// text and reflection still use the .proto spelling. The same holds for Bdd, Xy, Ftp, Be, Ok,
    /// Etl and Xml further down.
    /// </summary>
    [pbr::OriginalName("CreationClePrimaireDW")] CreationClePrimaireDw = 10,
    [pbr::OriginalName("RenommageTableDW")] RenommageTableDw = 11,
    [pbr::OriginalName("CreationIndexsDW")] CreationIndexsDw = 12,
    [pbr::OriginalName("CreationIndex0")] CreationIndex0 = 13,
    [pbr::OriginalName("CreationDuReport")] CreationDuReport = 14,
    [pbr::OriginalName("ViderLeReportEnX")] ViderLeReportEnX = 15,
    [pbr::OriginalName("ExecutionPremiereNouvelleCondition")] ExecutionPremiereNouvelleCondition = 16,
    [pbr::OriginalName("ExecutionNouvelleCondition")] ExecutionNouvelleCondition = 17,
    [pbr::OriginalName("ExecutionSecondeNouvelleCondition")] ExecutionSecondeNouvelleCondition = 18,
    [pbr::OriginalName("GenererReportVide")] GenererReportVide = 19,
    [pbr::OriginalName("RequeteEnvoyeeToBDD")] RequeteEnvoyeeToBdd = 20,
    [pbr::OriginalName("RecupDonneesSousReports")] RecupDonneesSousReports = 21,
    [pbr::OriginalName("RecuperationDonneesSource")] RecuperationDonneesSource = 22,
    [pbr::OriginalName("SuppressionReportActifTableur")] SuppressionReportActifTableur = 23,
    [pbr::OriginalName("EcritureReportDansTableur")] EcritureReportDansTableur = 24,
    [pbr::OriginalName("EcritureReportTerminee")] EcritureReportTerminee = 25,
    [pbr::OriginalName("EcritureReportDansTableurXY")] EcritureReportDansTableurXy = 26,
    [pbr::OriginalName("ChargementReportMaitre")] ChargementReportMaitre = 27,
  }

  /// <summary>
  /// A message that never sets a field of this type yields AjouterModel, because that member holds
  /// 0.
  /// </summary>
  public enum EnumOptionExtensionProto {
    [pbr::OriginalName("AjouterModel")] AjouterModel = 0,
    [pbr::OriginalName("AjouterModelFichier")] AjouterModelFichier = 1,
  }

  /// <summary>
  /// ImportExtension holds 0, so it is the value seen when the field is absent from a message.
  /// </summary>
  public enum EnumProjetOrigineModificationProto {
    [pbr::OriginalName("ImportExtension")] ImportExtension = 0,
    [pbr::OriginalName("MajIdentifiantsModels")] MajIdentifiantsModels = 1,
    [pbr::OriginalName("SuppressionExtension")] SuppressionExtension = 2,
  }

  /// <summary>
  /// Ok is 0, so a log result that was left unset reads as Ok rather than as Error or Problem.
  /// </summary>
  public enum EnumResultatLogProto {
    [pbr::OriginalName("OK")] Ok = 0,
    [pbr::OriginalName("Error")] Error = 1,
    [pbr::OriginalName("Problem")] Problem = 2,
  }

  /// <summary>
  /// Six members numbered 0 to 5. ReseauLocal is the default, and ServeurFtp is written to JSON as
  /// "ServeurFTP".
  /// </summary>
  public enum EnumTypeDiffusionProto {
    [pbr::OriginalName("ReseauLocal")] ReseauLocal = 0,
    [pbr::OriginalName("Email")] Email = 1,
    [pbr::OriginalName("ServeurFTP")] ServeurFtp = 2,
    [pbr::OriginalName("Center")] Center = 3,
    [pbr::OriginalName("Cloud")] Cloud = 4,
    [pbr::OriginalName("CenterBE")] CenterBe = 5,
  }

  /// <summary>
  /// The zero member TypeItemImpactedTableauDeBord is what an unset field of this kind decodes as.
  /// </summary>
  public enum EnumTypeItemImpactedProto {
    [pbr::OriginalName("TypeItemImpactedTableauDeBord")] TypeItemImpactedTableauDeBord = 0,
    [pbr::OriginalName("TypeItemImpactedDiffusion")] TypeItemImpactedDiffusion = 1,
    [pbr::OriginalName("TypeItemImpactedClasseur")] TypeItemImpactedClasseur = 2,
    [pbr::OriginalName("TypeItemImpactedFiltre")] TypeItemImpactedFiltre = 3,
    [pbr::OriginalName("TypeItemImpactedJointure")] TypeItemImpactedJointure = 4,
  }

  /// <summary>
  /// Connexion holds 0 and is therefore the default item type for a message that omits the field.
  /// </summary>
  public enum EnumTypeItemProto {
    [pbr::OriginalName("Connexion")] Connexion = 0,
    [pbr::OriginalName("Dossier")] Dossier = 1,
    [pbr::OriginalName("Modele")] Modele = 2,
  }

  public enum EnumTypeLogProto {
    [pbr::OriginalName("ETL")] Etl = 0,
    [pbr::OriginalName("Expedition")] Expedition = 1,
    [pbr::OriginalName("Commande")] Commande = 2,
    [pbr::OriginalName("Tout")] Tout = 3,
  }

  /// <summary>
  /// ProgrammeEtl, at 0, is the default, and its attribute keeps the .proto spelling
  /// "ProgrammeETL".
  /// </summary>
  public enum EnumTypeProgrammeProto {
    [pbr::OriginalName("ProgrammeETL")] ProgrammeEtl = 0,
    [pbr::OriginalName("Diffusion")] Diffusion = 1,
    [pbr::OriginalName("LigneCommande")] LigneCommande = 2,
  }

  /// <summary>
  /// Xml, at 0, is the default storage format when a message leaves this field unset.
  /// </summary>
  public enum EnumTypeStockageFichierProto {
    [pbr::OriginalName("XML")] Xml = 0,
    [pbr::OriginalName("Binaire")] Binaire = 1,
  }
  #endregion
}
#endregion Designer generated code
