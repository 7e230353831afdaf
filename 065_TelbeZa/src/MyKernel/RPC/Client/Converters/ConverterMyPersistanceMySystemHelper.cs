/*
 * Converts in both directions between the gRPC messages and enums of the TelbeZa.RPC contract and
 * the kernel's own business objects, so that client code can send and receive them. Every
 * conversion is a static extension method: ToProto builds the wire form, while ToEnum, ToObjet and
 * ToRetour rebuild the local form, and the compiler picks the overload from the static type of the
 * value it is called on. Enum pairs are mapped case by case and throw NotImplementedException on
 * any value not listed. Message pairs copy fields one by one, sending DateTime values as UTC
 * Timestamps and reading them back in local time. Larger conversions reuse the smaller ones: the
 * log and container converters call the enum helpers defined here, and the class keeps no state
 * between calls.
 */
using System;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Grpc.Net.Client;
using MyIdentity.Service.Converters;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.BI.Service.Streaming;
using TelbeZa.RPC;

namespace MyKernel.RPC.Client.Converters
{
    /// <summary>
    /// The class keeps no fields, so no call depends on an earlier one or on call order. Where a
    /// pair is shown, ToProto and its matching ToEnum or ToObjet should stay exact inverses, so
    /// that a value converted out and back comes back equal.
    /// </summary>
    public static class ConverterMyPersistanceMySystemHelper
    {
        /// <summary>
        /// Method d'extension permettant la conversion de <see cref="EnumContexteEnregistrementProto"/> en <see cref="EnumContexteEnregistrement"/>
        /// </summary>
        /// <param name="proto">contexte d'enregistrement de base de données</param>
        /// <returns></returns>
        public static EnumContexteEnregistrement ToEnum(this EnumContexteEnregistrementProto proto)
        {
            // Each proto value is translated by an explicit case instead of a numeric cast, so the
            // two enums may number their members differently without breaking the mapping. Only
            // the three listed values are accepted.
            switch (proto)
            {
                case EnumContexteEnregistrementProto.EnregistrementData:
                    // Plain data saving maps to the member of the same name on the local side.
                    return EnumContexteEnregistrement.EnregistrementData;

                case EnumContexteEnregistrementProto.EnregistrementPage:
                    // Page saving also keeps its name across the two enums.
                    return EnumContexteEnregistrement.EnregistrementPage;

                case EnumContexteEnregistrementProto.EnregistrementFinEtl:
                    // The names differ only in case, EnregistrementFinEtl on the wire and
                    // EnregistrementFinETL locally. This is one more reason the mapping is written
                    // out by hand instead of being derived from the name.
                    return EnumContexteEnregistrement.EnregistrementFinETL;

                // Reached by any other value, including an integer with no named member, which a
                // protobuf enum field can still carry. For such a value proto.ToString() yields
                // the bare number, so the message shows that number.
                default:
                    // The exception aborts the whole conversion that called this method instead of
                    // substituting a default context.
                    throw new NotImplementedException("L'enum" + proto.ToString() + "n'est pas implementée.");
            }
        }

        /// <summary>
        /// Method d'extension permettant la conversion de  <see cref="EnumContexteEnregistrement"/> en <see cref="EnumContexteEnregistrementProto"/>
        /// </summary>
        /// <param name="objet">contexte d'enregistrement de base de données</param>
        /// <returns></returns>
        public static EnumContexteEnregistrementProto ToProto(this EnumContexteEnregistrement objet)
        {
            // Exact inverse of the ToEnum above: for each of the three listed members,
            // ToEnum(ToProto(x)) returns x. A member added to either enum needs a case in both
            // methods, or that value throws at runtime.
            switch (objet)
            {
                case EnumContexteEnregistrement.EnregistrementData:
                    return EnumContexteEnregistrementProto.EnregistrementData;

                case EnumContexteEnregistrement.EnregistrementPage:
                    return EnumContexteEnregistrementProto.EnregistrementPage;

                case EnumContexteEnregistrement.EnregistrementFinETL:
                    // The local EnregistrementFinETL is sent under the proto spelling
                    // EnregistrementFinEtl.
                    return EnumContexteEnregistrementProto.EnregistrementFinEtl;

                // The same failure rule as the reverse direction: an unlisted or out-of-range
                // value throws instead of being sent as some default.
                default:
                    throw new NotImplementedException("L'enum" + objet.ToString() + "n'est pas implementée.");
            }
        }


        /// <summary>
        /// Method d'extension permettant la conversion de <see cref="EnumTypeStockageFichierProto"/> en <see cref="EnumTypeStockageFichier"/>
        /// </summary>
        /// <param name="proto">objet objet proto EnumTypeStockageFichierProto </param>
        /// <returns></returns>
        public static EnumTypeStockageFichier ToEnum(this EnumTypeStockageFichierProto proto)
        {
            // Only the two storage formats Xml and Binaire are recognised. The proto's Xml becomes
            // the local XML member, and Binaire keeps its name.
            switch (proto)
            {
                case EnumTypeStockageFichierProto.Xml:
                    return EnumTypeStockageFichier.XML;

                case EnumTypeStockageFichierProto.Binaire:
                    return EnumTypeStockageFichier.Binaire;

                // Any other incoming storage type, named or not, stops the conversion with an
                // exception.
                default:
                    throw new NotImplementedException("L'enum" + proto.ToString() + "n'est pas implementée.");
            }
        }

        /// <summary>
        /// Method d'extension permettant la conversion de  <see cref="EnumTypeStockageFichier"/> en <see cref="EnumTypeStockageFichierProto"/>
        /// </summary>
        /// <param name="objet">EnumTypeStockageFichier</param>
        /// <returns></returns>
        public static EnumTypeStockageFichierProto ToProto(this EnumTypeStockageFichier objet)
        {
            // Inverse of the storage-type mapping above, so XML and Binaire each survive a round
            // trip unchanged.
            switch (objet)
            {
                case EnumTypeStockageFichier.XML:
                    return EnumTypeStockageFichierProto.Xml;

                case EnumTypeStockageFichier.Binaire:
                    return EnumTypeStockageFichierProto.Binaire;

                // A storage type added locally but not listed here cannot be sent and throws.
                default:
                    throw new NotImplementedException("L'enum" + objet.ToString() + "n'est pas implementée.");
            }
        }




        #region LogQlik
        /// <summary>
        /// Transforme un objet de type <see cref=LogExpeditionCSVProto/> en <see cref="LogExpeditionCSV"/>
        /// </summary>
        /// <param name="proto"><see cref=LogExpeditionCSVProto/></param>
        /// <returns><see cref="LogExpeditionCSV"/></returns>
        public static LogExpeditionCSV ToObjet(this LogExpeditionCSVProto proto) => new LogExpeditionCSV(
            proto.NomProjet,
            proto.Diffusion,
            proto.TypeDiffusion,
            proto.DebutExpedition.ToDateTime().ToLocalTime(),
            proto.FinExpedition.ToDateTime().ToLocalTime(),
            proto.IsErreur,
            proto.IsProbleme,
            proto.ExpeditionStartDateTime.ToDateTime().ToLocalTime(),
            proto.NomProduit,
            proto.LauncherId,
            proto.LauncherName,
            proto.ProgramId,
            proto.ProgramName,
            proto.SchedulesId,
            proto.SchedulesName,
            proto.SchedulesStartDateTime.ToDateTime().ToLocalTime(),
            proto.VersionClient,
            proto.Destinataires);

        /// <summary>
        /// Transforme un objet de type <see cref="LogExpeditionCSV"/> en <see cref=LogExpeditionCSVProto/>
        /// </summary>
        /// <param name="objet"><see cref="LogExpeditionCSV"/></param>
        /// <returns><see cref=LogExpeditionCSVProto/></returns>
        public static LogExpeditionCSVProto ToProto(this LogExpeditionCSV objet) => new LogExpeditionCSVProto
        {
            NomProjet = objet.NomProjet,
            Diffusion = objet.Diffusion,
            TypeDiffusion = objet.TypeDiffusion,
            DebutExpedition = objet.DebutExpedition.ToUniversalTime().ToTimestamp(),
            FinExpedition = objet.FinExpedition.ToUniversalTime().ToTimestamp(),
            IsErreur = objet.IsErreur,
            IsProbleme = objet.IsProbleme,
            ExpeditionStartDateTime = objet.ExpeditionStartDateTime.ToUniversalTime().ToTimestamp(),
            NomProduit = objet.NomProduit,
            LauncherId = objet.LauncherId,
            LauncherName = objet.LauncherName,
            ProgramId = objet.ProgramId,
            ProgramName = objet.ProgramName,
            SchedulesId = objet.SchedulesId,
            SchedulesName = objet.SchedulesName,
            SchedulesStartDateTime = objet.SchedulesStartDateTime.ToUniversalTime().ToTimestamp(),
            VersionClient = objet.VersionClient,
            Destinataires = objet.Destinataires,
        };

        /// <summary>
        /// Transforme un objet de type <see cref=LogDetailErreurProto/> en <see cref="LogDetailErreur"/>
        /// </summary>
        /// <param name="proto"><see cref=LogDetailErreurProto/></param>
        /// <returns><see cref="LogDetailErreur"/></returns>
        public static LogDetailErreur ToObjet(this LogDetailErreurProto proto) => new LogDetailErreur(
            proto.ServeurVersion,
            proto.ClientVersion,
            proto.Produit,
            proto.NomProjet,
            proto.NomObjet,
            proto.Date,
            proto.Time,
            proto.NombreDeLigne,
            proto.Destinataires,
            proto.Erreur,
            proto.LibelleErreur,
            proto.StartDateTime,
            proto.LauncherId,
            proto.LauncherName,
            proto.LauncherMachine,
            proto.ProgramId,
            proto.ProgramName,
            proto.SchedulesId,
            proto.SchedulesName,
            proto.SchedulesStartDateTime);

        /// <summary>
        /// Transforme un objet de type <see cref="LogDetailErreur"/> en <see cref=LogDetailErreurProto/>
        /// </summary>
        /// <param name="objet"><see cref="LogDetailErreur"/></param>
        /// <returns><see cref=LogDetailErreurProto/></returns>
        public static LogDetailErreurProto ToProto(this LogDetailErreur objet) => new LogDetailErreurProto
        {
            ServeurVersion = objet.ServeurVersion,
            ClientVersion = objet.ClientVersion,
            Produit = objet.Produit,
            NomProjet = objet.NomProjet,
            NomObjet = objet.NomObjet,
            Date = objet.Date,
            Time = objet.Time,
            NombreDeLigne = objet.NombreDeLigne,
            Destinataires = objet.Destinataires,
            Erreur = objet.Erreur,
            LibelleErreur = objet.LibelleErreur,
            StartDateTime = objet.StartDateTime,
            LauncherId = objet.LauncherId,
            LauncherName = objet.LauncherName,
            LauncherMachine = objet.LauncherMachine,
            ProgramId = objet.ProgramId,
            ProgramName = objet.ProgramName,
            SchedulesId = objet.SchedulesId,
            SchedulesName = objet.SchedulesName,
            SchedulesStartDateTime = objet.SchedulesStartDateTime,
        };

        /// <summary>
        /// Transforme un objet de type <see cref=LogETLCSVProto/> en <see cref="LogETLCSV"/>
        /// </summary>
        /// <param name="proto"><see cref=LogETLCSVProto/></param>
        /// <returns><see cref="LogETLCSV"/></returns>
        public static LogETLCSV ToObjet(this LogETLCSVProto proto) => new LogETLCSV(
            proto.NomProjet,
            proto.Modele,
            proto.TypeModele,
            proto.ModeInsertion,
            proto.NbLigneAjouted,
            proto.NbLigneModified,
            proto.NbLigneSupprimed,
            proto.NbLigneErreur,
            proto.NbLigneWarning,
            proto.NbColonnes,
            proto.DebutETL.ToDateTime().ToLocalTime(),
            proto.FinETL.ToDateTime().ToLocalTime(),
            proto.Duree.ToTimeSpan(),
            proto.IsErreur,
            proto.IsProbleme,
            proto.ETLStartDateTime.ToDateTime().ToLocalTime(),
            proto.NomProduit,
            proto.LauncherId,
            proto.LauncherName,
            proto.ProgramId,
            proto.ProgramName,
            proto.SchedulesId,
            proto.SchedulesName,
            proto.SchedulesStartDateTime.ToDateTime().ToLocalTime(),
            proto.VersionClient);

        /// <summary>
        /// Transforme un objet de type <see cref="LogETLCSV"/> en <see cref=LogETLCSVProto/>
        /// </summary>
        /// <param name="objet"><see cref="LogETLCSV"/></param>
        /// <returns><see cref=LogETLCSVProto/></returns>
        public static LogETLCSVProto ToProto(this LogETLCSV objet) => new LogETLCSVProto
        {
            NomProjet = objet.NomProjet,
            Modele = objet.Modele,
            TypeModele = objet.TypeModele,
            ModeInsertion = objet.ModeInsertion,
            NbLigneAjouted = objet.NbLigneAjouted,
            NbLigneModified = objet.NbLigneModified,
            NbLigneSupprimed = objet.NbLigneSupprimed,
            NbLigneErreur = objet.NbLigneErreur,
            NbLigneWarning = objet.NbLigneWarning,
            NbColonnes = objet.NbColonnes,
            DebutETL = objet.DebutETL.ToUniversalTime().ToTimestamp(),
            FinETL = objet.FinETL.ToUniversalTime().ToTimestamp(),
            Duree = objet.Duree.ToDuration(),
            IsErreur = objet.IsErreur,
            IsProbleme = objet.IsProbleme,
            ETLStartDateTime = objet.ETLStartDateTime.ToUniversalTime().ToTimestamp(),
            NomProduit = objet.NomProduit,
            LauncherId = objet.LauncherId,
            LauncherName = objet.LauncherName,
            ProgramId = objet.ProgramId,
            ProgramName = objet.ProgramName,
            SchedulesId = objet.SchedulesId,
            SchedulesName = objet.SchedulesName,
            SchedulesStartDateTime = objet.SchedulesStartDateTime.ToUniversalTime().ToTimestamp(),
            VersionClient = objet.VersionClient,
        };

        /// <summary>
        /// Transforme un objet de type <see cref="EnumTypeLogProto"/> en <see cref="EnumTypeLog"/>
        /// </summary>
        /// <param name="proto"><see cref=EnumTypeLogProto/></param>
        /// <returns><see cref="EnumTypeLog"/></returns>
        public static EnumTypeLog ToEnum(this EnumTypeLogProto proto)
        {
            // Maps the four log kinds one to one, with only Etl becoming the upper-case ETL. Tout
            // is carried like any other value and gets no special handling in this method.
            switch (proto)
            {
                case EnumTypeLogProto.Etl:
                    return EnumTypeLog.ETL;
                case EnumTypeLogProto.Expedition:
                    return EnumTypeLog.Expedition;
                case EnumTypeLogProto.Commande:
                    return EnumTypeLog.Commande;
                case EnumTypeLogProto.Tout:
                    return EnumTypeLog.Tout;
                // LogHistoriqueLancement and LogDetail convert their Type field through this
                // method. An unlisted value here therefore makes those whole record conversions
                // throw, not just this field.
                default:
                    throw new NotImplementedException("L'enum" + proto.ToString() + "n'est pas implementée.");
            }
        }

        /// <summary>
        /// Transforme un objet de type <see cref="EnumTypeLog"/> en <see cref=EnumTypeLogProto/>
        /// </summary>
        /// <param name="objet"><see cref="EnumTypeLog"/></param>
        /// <returns><see cref=EnumTypeLogProto/></returns>
        public static EnumTypeLogProto ToProto(this EnumTypeLog objet)
        {
            // Used when sending LogHistoriqueLancement and LogDetail records, whose Type field
            // goes through this method. Those records otherwise copy their plain fields unchanged
            // and convert only their DateTime fields through UTC Timestamps.
            switch (objet)
            {
                case EnumTypeLog.ETL:
                    return EnumTypeLogProto.Etl;
                case EnumTypeLog.Expedition:
                    return EnumTypeLogProto.Expedition;
                case EnumTypeLog.Commande:
                    return EnumTypeLogProto.Commande;
                case EnumTypeLog.Tout:
                    return EnumTypeLogProto.Tout;
                // A new log kind must be added both here and in the ToEnum above, or records of
                // that kind fail in one direction.
                default:
                    throw new NotImplementedException("L'enum" + objet.ToString() + "n'est pas implementée.");
            }
        }

        /// <summary>
        /// Transforme un objet de type <see cref="EnumResultatLogProto"/> en <see cref="EnumResultatLog"/>
        /// </summary>
        /// <param name="proto"><see cref=EnumResultatLogProto/></param>
        /// <returns><see cref="EnumResultatLog"/></returns>
        public static EnumResultatLog ToEnum(this EnumResultatLogProto proto)
        {
            // Ok becomes OK, while Error and Problem keep their names. This method serves the
            // Result field of launch-history records and the Resultat field of detail records.
            switch (proto)
            {
                case EnumResultatLogProto.Ok:
                    return EnumResultatLog.OK;
                case EnumResultatLogProto.Error:
                    return EnumResultatLog.Error;
                case EnumResultatLogProto.Problem:
                    return EnumResultatLog.Problem;
                // Any other result value makes the surrounding record conversion throw.
                default:
                    throw new NotImplementedException("L'enum" + proto.ToString() + "n'est pas implementée.");
            }
        }

        /// <summary>
        /// Transforme un objet de type <see cref="EnumResultatLog"/> en <see cref=EnumResultatLogProto/>
        /// </summary>
        /// <param name="objet"><see cref="EnumResultatLog"/></param>
        /// <returns><see cref=EnumResultatLogProto/></returns>
        public static EnumResultatLogProto ToProto(this EnumResultatLog objet)
        {
            // Inverse of the result mapping above. Result and Resultat travel through it when
            // records are sent, so a new result value must be added here and in ToEnum together.
            switch (objet)
            {
                case EnumResultatLog.OK:
                    return EnumResultatLogProto.Ok;
                case EnumResultatLog.Error:
                    return EnumResultatLogProto.Error;
                case EnumResultatLog.Problem:
                    return EnumResultatLogProto.Problem;
                default:
                    throw new NotImplementedException("L'enum" + objet.ToString() + "n'est pas implementée.");
            }
        }

        /// <summary>
        /// Transforme un objet de type <see cref=LogHistoriqueLancementProto/> en <see cref="LogHistoriqueLancement"/>
        /// </summary>
        /// <param name="proto"><see cref=LogHistoriqueLancementProto/></param>
        /// <returns><see cref="LogHistoriqueLancement"/></returns>
        public static LogHistoriqueLancement ToObjet(this LogHistoriqueLancementProto proto) => LogHistoriqueLancement.GetLogHistoriqueLancementPourProto(
            proto.Date,
            proto.StartTime,
            proto.EndTime,
            proto.NomObjet,
            proto.Type.ToEnum(),
            proto.ProgramId,
            proto.ProgramName,
            proto.SchedulesId,
            proto.SchedulesName,
            proto.StartDateTime,
            proto.StartDateTimeConverted.ToDateTime().ToLocalTime(),
            proto.Duree,
            proto.Result.ToEnum(),
            proto.LauncherId,
            proto.LauncherName,
            proto.SchedulesStartDateTime,
            proto.EndDateTimeConverted.ToDateTime().ToLocalTime());

        /// <summary>
        /// Transforme un objet de type <see cref="LogHistoriqueLancement"/> en <see cref=LogHistoriqueLancementProto/>
        /// </summary>
        /// <param name="objet"><see cref="LogHistoriqueLancement"/></param>
        /// <returns><see cref=LogHistoriqueLancementProto/></returns>
        public static LogHistoriqueLancementProto ToProto(this LogHistoriqueLancement objet) => new LogHistoriqueLancementProto
        {
            Date = objet.Date,
            StartTime = objet.StartTime,
            EndTime = objet.EndTime,
            NomObjet = objet.NomObjet,
            Type = objet.Type.ToProto(),
            ProgramId = objet.ProgramId,
            ProgramName = objet.ProgramName,
            SchedulesId = objet.SchedulesId,
            SchedulesName = objet.SchedulesName,
            StartDateTime = objet.StartDateTime,
            StartDateTimeConverted = objet.StartDateTimeConverted.ToUniversalTime().ToTimestamp(),
            Duree = objet.Duree,
            Result = objet.Result.ToProto(),
            LauncherId = objet.LauncherId,
            LauncherName = objet.LauncherName,
            SchedulesStartDateTime = objet.SchedulesStartDateTime,
            EndDateTimeConverted = objet.EndDateTimeConverted.ToUniversalTime().ToTimestamp(),
        };

        /// <summary>
        /// Transforme un objet de type <see cref=LogDetailProto/> en <see cref="LogDetail"/>
        /// </summary>
        /// <param name="proto"><see cref=LogDetailProto/></param>
        /// <returns><see cref="LogDetail"/></returns>
        public static LogDetail ToObjet(this LogDetailProto proto) => new LogDetail(proto.Type.ToEnum(), proto.NomObjet, proto.Resultat.ToEnum(), proto.Identifiant, proto.DateDebut);

        /// <summary>
        /// Transforme un objet de type <see cref="LogDetail"/> en <see cref=LogDetailProto/>
        /// </summary>
        /// <param name="objet"><see cref="LogDetail"/></param>
        /// <returns><see cref=LogDetailProto/></returns>
        public static LogDetailProto ToProto(this LogDetail objet) => new LogDetailProto() { Type = objet.Type.ToProto(), NomObjet = objet.NomObjet, Resultat = objet.Resultat.ToProto(), Identifiant = objet.Identifiant, DateDebut = objet.DateDebut };
        #endregion LogQlik

        /// <summary>
        /// Méthode d'extension permettant la conversion de <see cref="EnumItemProjetType"/> en <see cref="EnumItemProjetTypeProto"/>
        /// </summary>
        /// <param name="objet">objet du mappage des types de conteneur collaboratif</param>
        /// <returns><see cref="EnumItemProjetTypeProto"/></returns>
        public static EnumItemProjetTypeProto ToProto(this EnumItemProjetType objet)
        {
            // The four project item kinds map between members of identical names.
            switch (objet)
            {
                case EnumItemProjetType.Connexion:
                    return EnumItemProjetTypeProto.Connexion;

                case EnumItemProjetType.Dossier:
                    return EnumItemProjetTypeProto.Dossier;

                case EnumItemProjetType.Modele:
                    return EnumItemProjetTypeProto.Modele;

                case EnumItemProjetType.Projet:
                    return EnumItemProjetTypeProto.Projet;

                // An item type without a case here cannot be sent and throws
                // NotImplementedException.
                default:
                    throw new NotImplementedException("L'enum" + objet.ToString() + "n'est pas implementée.");
            }
        }

        /// <summary>
        /// Méthode d'extension permettant la conversion de <see cref="EnumItemProjetTypeProto"/> en <see cref="EnumItemProjetType"/>
        /// </summary>
        /// <param name="proto">objet du mappage des types de conteneur collaboratif</param>
        /// <returns><see cref="EnumItemProjetType"/></returns>
        public static EnumItemProjetType ToEnum(this EnumItemProjetTypeProto proto)
        {
            // Used by the ConteneurCollaboratifDataContractData conversion below. An unlisted item
            // type there throws before any part of the container is built.
            switch (proto)
            {
                case EnumItemProjetTypeProto.Connexion:
                    return EnumItemProjetType.Connexion;

                case EnumItemProjetTypeProto.Dossier:
                    return EnumItemProjetType.Dossier;

                case EnumItemProjetTypeProto.Modele:
                    return EnumItemProjetType.Modele;

                case EnumItemProjetTypeProto.Projet:
                    return EnumItemProjetType.Projet;

                default:
                    throw new NotImplementedException("L'enum" + proto.ToString() + "n'est pas implementée.");
            }
        }


        


        /// <summary>
        /// Méthode d'extension permettant la conversion de <see cref="EnumEmplacementFichier"/> en <see cref="EnumEmplacementFichierProto"/>
        /// </summary>
        /// <param name="objet">emplacement du fichier</param>
        /// <returns><see cref="EnumEmplacementFichierProto"/></returns>
        public static EnumEmplacementFichierProto ToProto(this EnumEmplacementFichier objet)
        {
            // Only the two file locations Messenger and ConfigurationLocale are accepted. Both
            // keep their names on the wire.
            switch (objet)
            {
                case EnumEmplacementFichier.Messenger:
                    return EnumEmplacementFichierProto.Messenger;

                case EnumEmplacementFichier.ConfigurationLocale:
                    return EnumEmplacementFichierProto.ConfigurationLocale;

                // Any other location throws instead of being sent as a default.
                default:
                    throw new NotImplementedException("L'enum" + objet.ToString() + "n'est pas implementée.");
            }
        }

        /// <summary>
        /// Méthode d'extension permettant la conversion de <see cref="EnumEmplacementFichierProto"/> en <see cref="EnumEmplacementFichier"/>
        /// </summary>
        /// <param name="proto">emplacement du fichier</param>
        /// <returns><see cref="EnumEmplacementFichier"/></returns>
        public static EnumEmplacementFichier ToEnum(this EnumEmplacementFichierProto proto)
        {
            // Inverse of the location mapping above, so each of the two locations survives a round
            // trip.
            switch (proto)
            {
                case EnumEmplacementFichierProto.Messenger:
                    return EnumEmplacementFichier.Messenger;

                case EnumEmplacementFichierProto.ConfigurationLocale:
                    return EnumEmplacementFichier.ConfigurationLocale;

                default:
                    throw new NotImplementedException("L'enum" + proto.ToString() + "n'est pas implementée.");
            }
        }

        /// <summary>
        /// Méthode d'extension permettant la conversion de <see cref="ClasseurDTOProto"/> en <see cref="ClasseurDTO"/>
        /// </summary>
        /// <param name="proto">classeur avec ses feuilles et ses cellules</param>
        /// <returns><see cref="ClasseurDTO"/></returns>
        public static ClasseurDTO ToObjet(this ClasseurDTOProto proto)
        {
            // Builds the workbook from its name first, then fills in its sheets. The order of
            // sheets and cells in the proto lists is kept as is.
            ClasseurDTO retour = new ClasseurDTO(proto.Nom);

            // An empty Feuilles list yields a workbook with no sheets, and a sheet with no cells
            // stays empty. Nothing is rejected or filtered.
            foreach (FeuilleDTOProto feuilleProto in proto.Feuilles)
            {
                FeuilleDTO feuille = new FeuilleDTO(feuilleProto.Nom);
                // The sheet is attached before its cells are added. This order is harmless because
                // the workbook holds a reference to the same FeuilleDTO that the inner loop then
                // fills.
                retour.Feuilles.Add(feuille);

                foreach (CelluleDTOProto celluleProto in feuilleProto.Cellules)
                {
                    // Each cell keeps only Nom and Libelle. For example, a proto sheet with two
                    // cells produces a FeuilleDTO holding two CelluleDTO in the same order.
                    feuille.Cellules.Add(new CelluleDTO(celluleProto.Nom, celluleProto.Libelle));
                }
            }

            return retour;
        }

        /// <summary>
        /// Méthode d'extension permettant la conversion de <see cref="ClasseurDTO"/> en <see cref="ClasseurDTOProto"/>
        /// </summary>
        /// <param name="objet">classeur avec ses feuilles et ses cellules</param>
        /// <returns><see cref="ClasseurDTOProto"/></returns>
        public static ClasseurDTOProto ToProto(this ClasseurDTO objet)
        {
            // Mirror of ToObjet: creates the proto workbook with its name, then builds one proto
            // sheet per local sheet and fills that sheet's Cellules list in place.
            ClasseurDTOProto retour = new ClasseurDTOProto
            {
                Nom = objet.Nom
            };

            // Declared once outside the loop but reassigned on each pass. Each iteration still
            // creates a new FeuilleDTOProto, so no two sheets share a cell list.
            FeuilleDTOProto feuilleDTOProto;
            foreach (FeuilleDTO feuille in objet.Feuilles)
            {
                feuilleDTOProto = new FeuilleDTOProto
                {
                    Nom = feuille.Nom
                };
                // The proto sheet is added before its cells for the same reason as in ToObjet. The
                // repeated field stores this very instance, which the inner loop keeps filling.
                retour.Feuilles.Add(feuilleDTOProto);
                foreach (CelluleDTO cellule in feuille.Cellules)
                {
                    // Copies the same two cell fields that ToObjet reads back, so a workbook
                    // survives a round trip with its names, labels and order intact.
                    feuilleDTOProto.Cellules.Add(new CelluleDTOProto { Nom = cellule.Nom, Libelle = cellule.Libelle });
                }
            }

            return retour;
        }

        /// <summary>
        /// Méthode d'extension permettant la conversion de <see cref="EnumTypeDiffusion"/> en <see cref="EnumTypeDiffusionProto"/>
        /// </summary>
        /// <param name="objet">type de diffusion</param>
        /// <returns><see cref="EnumTypeDiffusionProto"/></returns>
        public static EnumTypeDiffusionProto ToProto(this EnumTypeDiffusion objet)
        {
            // Six delivery kinds. CenterBE and ServeurFTP become CenterBe and ServeurFtp to match
            // the proto spelling, and the others keep their names.
            switch (objet)
            {
                case EnumTypeDiffusion.CenterBE:
                    return EnumTypeDiffusionProto.CenterBe;

                case EnumTypeDiffusion.Cloud:
                    return EnumTypeDiffusionProto.Cloud;

                case EnumTypeDiffusion.ReseauLocal:
                    return EnumTypeDiffusionProto.ReseauLocal;

                case EnumTypeDiffusion.Email:
                    return EnumTypeDiffusionProto.Email;

                case EnumTypeDiffusion.ServeurFTP:
                    return EnumTypeDiffusionProto.ServeurFtp;

                case EnumTypeDiffusion.Center:
                    return EnumTypeDiffusionProto.Center;

                // A delivery type not listed here cannot be sent and throws.
                default:
                    throw new NotImplementedException("L'enum" + objet.ToString() + "n'est pas implementée.");
            }
        }

        /// <summary>
        /// Méthode d'extension permettant la conversion de <see cref="EnumTypeDiffusionProto"/> en <see cref="EnumTypeDiffusion"/>
        /// </summary>
        /// <param name="proto">type de diffusion</param>
        /// <returns><see cref="EnumTypeDiffusion"/></returns>
        public static EnumTypeDiffusion ToEnum(this EnumTypeDiffusionProto proto)
        {
            // Inverse of the delivery-type mapping above.
            // ConteneurCollaboratifDataContractMessenger also uses it for its TypeDiffusion field,
            // so an unlisted value fails that conversion too.
            switch (proto)
            {
                case EnumTypeDiffusionProto.CenterBe:
                    return EnumTypeDiffusion.CenterBE;

                case EnumTypeDiffusionProto.Cloud:
                    return EnumTypeDiffusion.Cloud;

                case EnumTypeDiffusionProto.ReseauLocal:
                    return EnumTypeDiffusion.ReseauLocal;

                case EnumTypeDiffusionProto.Email:
                    return EnumTypeDiffusion.Email;

                case EnumTypeDiffusionProto.ServeurFtp:
                    return EnumTypeDiffusion.ServeurFTP;

                case EnumTypeDiffusionProto.Center:
                    return EnumTypeDiffusion.Center;

                default:
                    throw new NotImplementedException("L'enum" + proto.ToString() + "n'est pas implementée.");
            }
        }

        /// <summary>
        /// Méthode d'extension permettant la conversion de <see cref="EnumTypeProgramme"/> en <see cref="EnumTypeProgrammeProto"/>
        /// </summary>
        /// <param name="objet">objet du mappage des types de programme de tâche planifiée</param>
        /// <returns><see cref="EnumTypeProgrammeProto"/></returns>
        public static EnumTypeProgrammeProto ToProto(this EnumTypeProgramme objet)
        {
            // ETL is the one renamed member: it travels as ProgrammeEtl, while Diffusion and
            // LigneCommande keep their names.
            switch (objet)
            {
                case EnumTypeProgramme.Diffusion:
                    return EnumTypeProgrammeProto.Diffusion;

                case EnumTypeProgramme.ETL:
                    return EnumTypeProgrammeProto.ProgrammeEtl;

                case EnumTypeProgramme.LigneCommande:
                    return EnumTypeProgrammeProto.LigneCommande;

                // Any other programme type throws instead of being sent.
                default:
                    throw new NotImplementedException("L'enum" + objet.ToString() + "n'est pas implementée.");
            }
        }

        /// <summary>
        /// Méthode d'extension permettant la conversion de <see cref="EnumTypeProgrammeProto"/> en <see cref="EnumTypeProgramme"/>
        /// </summary>
        /// <param name="proto">objet du mappage des types de programme de tâche planifiée</param>
        /// <returns><see cref="EnumTypeProgramme"/></returns>
        public static EnumTypeProgramme ToEnum(this EnumTypeProgrammeProto proto)
        {
            // Inverse of the programme mapping above: ProgrammeEtl comes back as ETL, and the
            // other two keep their names.
            switch (proto)
            {
                case EnumTypeProgrammeProto.Diffusion:
                    return EnumTypeProgramme.Diffusion;

                case EnumTypeProgrammeProto.ProgrammeEtl:
                    return EnumTypeProgramme.ETL;

                case EnumTypeProgrammeProto.LigneCommande:
                    return EnumTypeProgramme.LigneCommande;

                default:
                    throw new NotImplementedException("L'enum" + proto.ToString() + "n'est pas implementée.");
            }
        }

        #region ConteneurCollaboratif

        /// <summary>
        /// Builds the container data object from the proto. The item type goes through the enum
        /// helper, and the shared Base part supplies the identifier, parent identifier, modifier
        /// token and usage flag. Both binary payloads, Base.Item and Droit, go through
        /// ConverterKernelHelper.ToGroupePersistantBinaire.
        /// </summary>
        public static ConteneurCollaboratifDataContractData ToObjet(this ConteneurCollaboratifProto proto)
        {
            // Arguments are evaluated left to right, so an unlisted ItemProjetType throws before
            // either binary payload is converted.
            return new ConteneurCollaboratifDataContractData(proto.ItemProjetType.ToEnum(),
                                                             proto.Base.Identifiant,
                                                             proto.Base.IdentifiantParent,
                                                             proto.Base.JetonModificateur.ToJeton(),
                                                             proto.Base.IsUtilised,
                                                             ConverterKernelHelper.ToGroupePersistantBinaire(proto.Base.Item),
                                                             ConverterKernelHelper.ToGroupePersistantBinaire(proto.Droit));
        }

        /// <summary>
        /// Takes the same Base fields as the data container, plus the delivery type and the folder
        /// flag. Only the Item payload is carried here; there is no rights payload.
        /// </summary>
        public static ConteneurCollaboratifDataContractMessenger ToObjet(this ConteneurCollaboratifDataContractMessengerProto proto)
        {
            // When the proto message has no Item set, protobuf returns null for that field. In
            // that case the container gets GroupePersistantBinaire.Empty instead of a call to the
            // helper.
            return new ConteneurCollaboratifDataContractMessenger(
                proto.TypeDiffusion.ToEnum(),
                proto.IsDossier,
                proto.Base.Identifiant,
                proto.Base.IdentifiantParent,
                proto.Base.JetonModificateur.ToJeton(),
                proto.Base.IsUtilised,
                proto.Base.Item is null ? MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire.Empty : ConverterKernelHelper.ToGroupePersistantBinaire(proto.Base.Item));
        }

        #endregion ConteneurCollaboratif

        /// <summary>
        /// Unpacks a field key into a named tuple of model identifier and field identifier. The
        /// element names are only labels, so callers can also read the values as Item1 and Item2.
        /// </summary>
        public static (string IdentifiantModele, string IdentifiantChamp) ToObjet(this CleChampProto proto)
        {
            return (proto.IdentifiantModele, proto.IdentifiantChamp);
        }

        /// <summary>
        /// The element names are not part of the tuple type, so this extension applies to any
        /// (string, string) tuple. The first element always becomes IdentifiantModele and the
        /// second IdentifiantChamp; for example, ("M1", "F7") yields a key for field F7 of model
        /// M1.
        /// </summary>
        public static CleChampProto ToProto(this (string IdentifiantModele, string IdentifiantChamp) objet)
        {
            return new CleChampProto()
            {
                IdentifiantModele = objet.IdentifiantModele,
                IdentifiantChamp = objet.IdentifiantChamp
            };
        }

        /// <summary>
        /// Méthode d'extension permettant la conversion de <see cref="EnumTypeItemImpactedProto"/> en <see cref="EnumImpactEtDependanceTypeItemImpacted"/>
        /// </summary>
        public static EnumImpactEtDependanceTypeItemImpacted ToEnum(this EnumTypeItemImpactedProto proto)
        {
            // Five impacted item kinds. The proto members carry a TypeItemImpacted prefix that the
            // local enum drops, for example TypeItemImpactedFiltre becomes Filtre.
            switch (proto)
            {
                case EnumTypeItemImpactedProto.TypeItemImpactedClasseur:
                    return EnumImpactEtDependanceTypeItemImpacted.Classeur;

                case EnumTypeItemImpactedProto.TypeItemImpactedDiffusion:
                    return EnumImpactEtDependanceTypeItemImpacted.Diffusion;

                case EnumTypeItemImpactedProto.TypeItemImpactedFiltre:
                    return EnumImpactEtDependanceTypeItemImpacted.Filtre;

                case EnumTypeItemImpactedProto.TypeItemImpactedJointure:
                    return EnumImpactEtDependanceTypeItemImpacted.Jointure;

                case EnumTypeItemImpactedProto.TypeItemImpactedTableauDeBord:
                    return EnumImpactEtDependanceTypeItemImpacted.TableauDeBord;

                // Any other impacted item kind throws, which aborts the conversion that asked for
                // it.
                default:
                    throw new NotImplementedException("L'enum" + proto.ToString() + "n'est pas implementée.");
            }

        }

        /// <summary>
        /// Méthode d'extension permettant la conversion de <see cref="EnumImpactEtDependanceTypeItemImpacted"/> en <see cref="EnumTypeItemImpactedProto"/>
        /// </summary>
        public static EnumTypeItemImpactedProto ToProto(this EnumImpactEtDependanceTypeItemImpacted objet)
        {
            // Inverse of the impacted-item mapping above: each local member gets its prefixed
            // proto name back.
            switch (objet)
            {
                case EnumImpactEtDependanceTypeItemImpacted.Classeur:
                    return EnumTypeItemImpactedProto.TypeItemImpactedClasseur;

                case EnumImpactEtDependanceTypeItemImpacted.Diffusion:
                    return EnumTypeItemImpactedProto.TypeItemImpactedDiffusion;

                case EnumImpactEtDependanceTypeItemImpacted.Filtre:
                    return EnumTypeItemImpactedProto.TypeItemImpactedFiltre;

                case EnumImpactEtDependanceTypeItemImpacted.Jointure:
                    return EnumTypeItemImpactedProto.TypeItemImpactedJointure;

                case EnumImpactEtDependanceTypeItemImpacted.TableauDeBord:
                    return EnumTypeItemImpactedProto.TypeItemImpactedTableauDeBord;

                default:
                    throw new NotImplementedException("L'enum" + objet.ToString() + "n'est pas implementée.");
            }
        }

        /// <summary>
        /// Converts a proto into its corresponding DetailedFieldLogsDTO  object.
        /// </summary>
        public static DetailedFieldLogsDTO ToObjet(this DetailedFieldLogsDTOProto proto)
        {
            // The timestamp arrives in UTC. ToDateTime gives a UTC DateTime and ToLocalTime shifts
            // it to the machine's zone, so 12:00 UTC read at UTC+2 becomes 14:00 local. Guid.Parse
            // throws FormatException when ExecutionGuid is not a valid GUID, which fails the whole
            // conversion.
            return new DetailedFieldLogsDTO(
                proto.DatetimeLog.ToDateTime().ToLocalTime(),
                proto.ModelId,
                proto.ModelName,
                proto.TableId,
                proto.TableName,
                proto.RangeAddress,
                proto.FieldId,
                proto.FieldName,
                proto.Login,
                proto.FirstName,
                proto.LastName,
                proto.ExecutionTypeAudit.ToObjet(),
                Guid.Parse(proto.ExecutionGuid),
                proto.WorkbookName,
                proto.WorkbookPath,
                proto.MachineName,
                proto.SessionName,
                proto.DistributionId,
                proto.DistributionName,
                proto.ScheduleId,
                proto.ScheduleName,
                proto.DashboardId,
                proto.DashboardName,
                proto.TabName,
                proto.IsEmbedded);
        }

        /// <summary>
        /// Converts a DetailedFieldLogsDTO object into its corresponding proto.
        /// </summary>
        public static DetailedFieldLogsDTOProto ToProto(this DetailedFieldLogsDTO objet)
        {
            // ToUniversalTime comes before ToTimestamp because the protobuf helper accepts only
            // DateTime values of kind Utc. ToUniversalTime treats a value of kind Unspecified as
            // local. ExecutionGuid travels as its string form, which ToObjet parses back.
            return new DetailedFieldLogsDTOProto
            {
                DatetimeLog = objet.DatetimeLog.ToUniversalTime().ToTimestamp(),
                ModelId = objet.ModelId,
                ModelName = objet.ModelName,
                TableId = objet.TableId,
                TableName = objet.TableName,
                RangeAddress = objet.RangeAddress,
                FieldId = objet.FieldId,
                FieldName = objet.FieldName,
                Login = objet.Login,
                FirstName = objet.FirstName,
                LastName = objet.LastName,
                ExecutionTypeAudit = objet.ExecutionTypeAudit.ToProto(),
                ExecutionGuid = objet.ExecutionGuid.ToString(),
                WorkbookName = objet.WorkbookName,
                WorkbookPath = objet.WorkbookPath,
                MachineName = objet.MachineName,
                DistributionId = objet.DistributionId,
                DistributionName = objet.DistributionName,
                ScheduleId = objet.ScheduleId,
                ScheduleName = objet.ScheduleName,
                DashboardId = objet.DashboardId,
                DashboardName = objet.DashboardName,
                TabName = objet.TabName,
                IsEmbedded = objet.IsEmbedded,
            };
        }

        /// <summary>
        /// Converts a proto into its corresponding DetailedDistributionLogsDTO  object.
        /// </summary>
        public static DetailedDistributionLogsDTO ToObjet(this DetailedDistributionLogsDTOProto proto)
        {
            // Same time and GUID handling as the field log conversion. The timestamp is shifted to
            // local time, and ExecutionGuid must parse as a GUID or the call throws.
            return new DetailedDistributionLogsDTO(
                proto.DatetimeLog.ToDateTime().ToLocalTime(),
                proto.Login,
                proto.FirstName,
                proto.LastName,
                proto.DistributionId,
                proto.DistributionName,
                proto.IsError,
                proto.ScheduleId,
                proto.ScheduleName,
                Guid.Parse(proto.ExecutionGuid));
        }

        /// <summary>
        /// Converts a DetailedDistributionLogsDTO object into its corresponding proto.
        /// </summary>
        public static DetailedDistributionLogsDTOProto ToProto(this DetailedDistributionLogsDTO objet)
        {
            // DatetimeLog is turned into UTC first. For example, 14:00 local at UTC+2 is sent as
            // 12:00 UTC, and reading it back on a machine in the same zone restores 14:00.
            return new DetailedDistributionLogsDTOProto
            {
                DatetimeLog = objet.DatetimeLog.ToUniversalTime().ToTimestamp(),
                Login = objet.Login,
                FirstName = objet.FirstName,
                LastName = objet.LastName,
                DistributionId = objet.DistributionId,
                DistributionName = objet.DistributionName,
                IsError = objet.IsError,
                ScheduleId = objet.ScheduleId,
                ScheduleName = objet.ScheduleName,
                ExecutionGuid = objet.ExecutionGuid.ToString(),
            };
        }

        /// <summary>
        /// Converts a proto into its corresponding DetailedDashboardLogsDTO object.
        /// </summary>
        public static DetailedDashboardLogsDTO ToObjet(this DetailedDashboardLogsDTOProto proto)
        {
            // Reads the dashboard log the same way: local time from the UTC timestamp and a parsed
            // GUID. The remaining fields are copied unchanged.
            return new DetailedDashboardLogsDTO(
                proto.DatetimeLog.ToDateTime().ToLocalTime(),
                proto.Login,
                proto.FirstName,
                proto.LastName,
                proto.DashboardId,
                proto.DashboardName,
                proto.TabName,
                Guid.Parse(proto.ExecutionGuid),
                proto.IsEmbedded);
        }

        /// <summary>
        /// Converts a DetailedDashboardLogsDTO object into its corresponding proto.
        /// </summary>
        public static DetailedDashboardLogsDTOProto ToProto(this DetailedDashboardLogsDTO objet)
        {
            // The dashboard log goes out with the same UTC normalisation and string form of the
            // GUID, so it round-trips through the ToObjet above.
            return new DetailedDashboardLogsDTOProto
            {
                DatetimeLog = objet.DatetimeLog.ToUniversalTime().ToTimestamp(),
                Login = objet.Login,
                FirstName = objet.FirstName,
                LastName = objet.LastName,
                DashboardId = objet.DashboardId,
                DashboardName = objet.DashboardName,
                TabName = objet.TabName,
                ExecutionGuid = objet.ExecutionGuid.ToString(),
                IsEmbedded = objet.IsEmbedded,
            };
        }

        /// <summary>
        /// Converti ecspalettesprojetproto
        /// </summary>
        /// <param name="proto"></param>
        /// <returns></returns>
        public static (System.Nullable<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire> PalettesManagerNullable,System.Nullable<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire> ThemeProjetNullable) ToRetour(this PalettesProjetProto proto)
        {
            // Converts the two palette-related payloads independently with
            // ToGroupePersistantBinaireNullable and returns them as a pair. The System.Nullable
            // wrapper means GroupePersistantBinaire is a value type, so callers should check
            // HasValue on each element before reading Value, which throws when empty.
            return (proto.PalettesManager.ToGroupePersistantBinaireNullable(), proto.ThemeProjet.ToGroupePersistantBinaireNullable());
        }
    }
}
