using System;
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf.Collections;
using Google.Protobuf.WellKnownTypes;
using MyCore.FW.Helper;
using MyIdentity.Service.Converters;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Service;
using MyKernel.Engine.Moteur.Classe;
using MyKernel.RPC.Client.Converters;
using MyPersistance.FW.Persistance.Classe;
using TelbeZa.RPC;

namespace MyETL.Service.RPC.Client.Converters
{
    /// <summary>
    /// Maps between the business model and the wire messages. Every enum mapping throws
    /// ArgumentOutOfRangeException on a value it does not list, rather than falling back to a
    /// default.
    /// </summary>
    public static class ConverterETLHelper
    {
        /// <summary>
        /// Keeps one domain token for each wire element. An empty field gives an empty list, never
        /// null.
        /// </summary>
        internal static List<JetonEtatTraitement> ToJetonEtatTraitementList(this RepeatedField<JetonEtatTraitementProto> proto)
        {
            var resultat = new List<JetonEtatTraitement>();

            proto.ForEach(
                element => resultat.Add(element.ToJetonEtatTraitement()));

            return resultat;
        }

        #region ToProto

        /// <summary>
        /// The reverse of ToJetonEtatTraitementList. An empty list gives an empty repeated field.
        /// </summary>
        public static RepeatedField<JetonEtatTraitementProto> ToProto(this List<JetonEtatTraitement> objet)
        {
            var resultat = new RepeatedField<JetonEtatTraitementProto>();

            objet.ForEach(
                (element =>
                 {
                     resultat.Add(element.ToJetonEtatTraitementProto());
                 }));

            return resultat;
        }

        #endregion

        #region InitialiserETLRequest

        /// <summary>
        /// Builds the initialisation request for ETL run pId. Recuperateur, configuration,
        /// identifiers and product go through their own converters.
        /// </summary>
        internal static InitialiserETLRequest BuildInitialiserRequest(
            int pId,
            RecuperateurValeurs pRecuperateur,
            EnumParallelisation pParallelisation,
            string pNomConfiguration,
            GroupePersistantBinaire pConfiguration,
            string pLauncherId,
            string pLauncherName,
            string pLauncherMachine,
            string pProgramId,
            string pProgramName,
            string pSchedulesId,
            string pSchedulesName,
            DateTime? pSchedulesStartDateTime,
            string pCheminLogErreurSecondaire,
            MyIdentity.BI.MyEditeur.MyEnum.EnumProduit pProduit,
            bool pIsAvecBOM,
            bool pIsSimulation,
            int pNbLigneALire,
            GroupePersistantBinaire pIdentifiantsConnexion,
            bool pIsCreerTablesAVide,
            string pDossierDestinationServeur)
        {
            // Protobuf string fields reject null, so every string argument here must be non-null
            // or building the request throws ArgumentNullException.
            var result = new InitialiserETLRequest
            {
                IdETL = pId,
                Recuperateur = pRecuperateur.ToProto(),
                Parallelisation = pParallelisation.ToEnumParallelisationProto(),
                NomConfiguration = pNomConfiguration,
                GpConfiguration = pConfiguration.ToProto(),

                LauncherId = pLauncherId,
                LauncherName = pLauncherName,
                LauncherMachine = pLauncherMachine,
                ProgramId = pProgramId,
                ProgramName = pProgramName,
                SchedulesId = pSchedulesId,
                SchedulesName = pSchedulesName,
                CheminLogErreurSecondaire = pCheminLogErreurSecondaire,
                Produit = pProduit.ToProto(),
                IsAvecBOM = pIsAvecBOM,
                IsSimulation = pIsSimulation,
                NbLigneALire = pNbLigneALire,
                GpIdentifiantConnexion = pIdentifiantsConnexion.ToProto(),
                IsCreerTablesAVide = pIsCreerTablesAVide,
                DossierDestinationServeur = pDossierDestinationServeur
            };

            if (pSchedulesStartDateTime.HasValue)
            {
                // Timestamp.FromDateTime only accepts UTC values, so the date is converted first.
                // An Unspecified kind is treated as local time by ToUniversalTime. When there is
                // no value, the field stays unset on the wire.
                result.SchedulesStartDateTime = Timestamp.FromDateTime(pSchedulesStartDateTime.Value.ToUniversalTime());
            }

            return result;
        }

        #endregion

        #region EnumParallelisationProto

        /// <summary>
        /// Only Sequentiel and Task are mapped. Any other value throws before a request is built.
        /// </summary>
        internal static EnumParallelisationProto ToEnumParallelisationProto(this EnumParallelisation pObjet)
        {
            var result = pObjet switch
            {
                EnumParallelisation.Sequentiel => EnumParallelisationProto.Sequentiel,
                EnumParallelisation.Task => EnumParallelisationProto.Task,
                _ => throw new ArgumentOutOfRangeException(nameof(pObjet), pObjet, null)
            };

            return result;
        }

        public static EnumParallelisation ToEnumParallelisation(this EnumParallelisationProto proto)
        {
            var result = proto switch
            {
                EnumParallelisationProto.Sequentiel => EnumParallelisation.Sequentiel,
                EnumParallelisationProto.Task => EnumParallelisation.Task,
                _ => throw new ArgumentOutOfRangeException(nameof(proto), proto, null)
            };

            return result;
        }

        #endregion

        #region JetonEtatTraitement

        /// <summary>
        /// Both the token and its state are converted. An unmapped state throws, so no partial
        /// token is created.
        /// </summary>
        internal static JetonEtatTraitement ToJetonEtatTraitement(this JetonEtatTraitementProto proto)
        {
            var result = new JetonEtatTraitement(proto.Jeton.ToJeton(), proto.EnumEtatTraitement.ToEnumEtatTraitement());

            return result;
        }

        internal static JetonEtatTraitementProto ToJetonEtatTraitementProto(this JetonEtatTraitement proto)
        {
            var result = new JetonEtatTraitementProto
            {
                EnumEtatTraitement = proto.EnumEtatTraitement.ToProto(),
                Jeton = proto.Jeton.ToProto()
            };

            return result;
        }

        #endregion

        #region EnumEtatTraitement

        /// <summary>
        /// The wire name TraitementPasLanced is paired with the domain name TraitementPasLance.
        /// Keep this pairing in step with the reverse mapping below.
        /// </summary>
        internal static EnumEtatTraitement ToEnumEtatTraitement(this EnumEtatTraitementProto proto)
        {
            var result = proto switch
            {
                EnumEtatTraitementProto.TraitementEnAttente => EnumEtatTraitement.EnAttente,
                EnumEtatTraitementProto.TraitementEnCours => EnumEtatTraitement.EnCours,
                EnumEtatTraitementProto.TraitementEnPause => EnumEtatTraitement.EnPause,
                EnumEtatTraitementProto.TraitementPasLanced => EnumEtatTraitement.PasLanced,
                _ => throw new ArgumentOutOfRangeException(nameof(proto), proto, null)
            };

            return result;
        }

        /// <summary>
        /// Exact inverse of ToEnumEtatTraitement, so a value survives a round trip unchanged.
        /// </summary>
        public static EnumEtatTraitementProto ToProto(this EnumEtatTraitement objet)
        {
            var result = objet switch
            {
                EnumEtatTraitement.EnAttente => EnumEtatTraitementProto.TraitementEnAttente,
                EnumEtatTraitement.EnCours => EnumEtatTraitementProto.TraitementEnCours,
                EnumEtatTraitement.EnPause => EnumEtatTraitementProto.TraitementEnPause,
                EnumEtatTraitement.PasLanced => EnumEtatTraitementProto.TraitementPasLanced,
                _ => throw new ArgumentOutOfRangeException(nameof(objet), objet, null)
            };

            return result;
        }

        #endregion

#if TACHES_ET_MESSAGES_ETL // EnumTypeTache (MiseAJour, PurgeDesReferenciels, ...) and EnumMessageRessource (Accessible, Action, ...) members that 063 does not have
        #region TacheEnCours

        /// <summary>
        /// One TacheEnCours for each wire element, in the field's iteration order.
        /// </summary>
        internal static List<TacheEnCours> ToTacheEnCoursList(this RepeatedField<TacheEnCoursProto> proto)
        {
            var resultat = new List<TacheEnCours>();

            proto.ForEach(
                element => resultat.Add(element.ToTacheEnCours()));

            return resultat;
        }

        /// <summary>
        /// Accepts any read-only list, so callers do not have to copy into a List first.
        /// </summary>
        internal static RepeatedField<TacheEnCoursProto> ToTacheEnCoursProtoList(this IReadOnlyList<TacheEnCours> @this)
        {
            var resultat = new RepeatedField<TacheEnCoursProto>();

            @this.ForEach(
                element => resultat.Add(element.ToTacheEnCoursProto()));
            return resultat;
        }

        /// <summary>
        /// The arguments are positional and must match the TacheEnCours constructor order.
        /// </summary>
        internal static TacheEnCours ToTacheEnCours(this TacheEnCoursProto proto)
        {
            var result = new TacheEnCours(proto.Jeton.ToJeton(),
                proto.IdProgrammation, proto.NomTache,
                proto.DateLancement.ToDateTime().ToLocalTime(),
                proto.TypeTache.ToEnumTypeTache(),
                proto.EtatProgression.ToEnumEtatProgression(),
                proto.IdTache,
                proto.IdItem,
                proto.ProgramId);

            return result;
        }

        internal static TacheEnCoursProto ToTacheEnCoursProto(this TacheEnCours pObjet)
        {
            var result = new TacheEnCoursProto
            {
                Jeton = pObjet.Jeton.ToProto(),
                IdProgrammation = pObjet.IdProgrammation,
                NomTache = pObjet.NomTache,
                DateLancement = Timestamp.FromDateTime(pObjet.DateLancement.ToUniversalTime()),
                TypeTache = pObjet.TypeTache.ToEnumTypeTacheProto(),
                EtatProgression = pObjet.EtatProgression.ToProto(),
                IdTache = pObjet.IdTache,
                IdItem = pObjet.IdItem,
                ProgramId = pObjet.ProgramId
            };

            return result;
        }

        #endregion

        #region EnumTypeTache

        /// <summary>
        /// BirtReporting on the wire corresponds to Reporting in the domain. All other members
        /// share the same name on both sides.
        /// </summary>
        internal static EnumTypeTache ToEnumTypeTache(this EnumTypeTacheProto pProto)
        {
            var result = pProto switch
            {
                EnumTypeTacheProto.MiseAJour => EnumTypeTache.MiseAJour,
                EnumTypeTacheProto.PurgeDesReferenciels => EnumTypeTache.PurgeDesReferenciels,
                EnumTypeTacheProto.NourissageCompteur => EnumTypeTache.NourissageCompteur,
                EnumTypeTacheProto.TraitementDeFichier => EnumTypeTache.TraitementDeFichier,
                EnumTypeTacheProto.RechercheFichierInconnu => EnumTypeTache.RechercheFichierInconnu,
                EnumTypeTacheProto.DependanceFonctionnel => EnumTypeTache.DependanceFonctionnel,
                EnumTypeTacheProto.CorrectionSeuil => EnumTypeTache.CorrectionSeuil,

                EnumTypeTacheProto.ExportationVersSql => EnumTypeTache.ExportationVersSql,

                EnumTypeTacheProto.CalculSynthese => EnumTypeTache.CalculSynthese,

                EnumTypeTacheProto.BirtReporting => EnumTypeTache.Reporting,
                EnumTypeTacheProto.GenerationArchive => EnumTypeTache.GenerationArchive,
                EnumTypeTacheProto.Divers => EnumTypeTache.Divers,
                _ => throw new ArgumentOutOfRangeException(nameof(pProto), pProto, null)
            };

            return result;
        }

        /// <summary>
        /// Inverse of ToEnumTypeTache. Reporting is sent as BirtReporting.
        /// </summary>
        internal static EnumTypeTacheProto ToEnumTypeTacheProto(this EnumTypeTache pObjet)
        {
            var result = pObjet switch
            {
                EnumTypeTache.MiseAJour => EnumTypeTacheProto.MiseAJour,
                EnumTypeTache.PurgeDesReferenciels => EnumTypeTacheProto.PurgeDesReferenciels,
                EnumTypeTache.NourissageCompteur => EnumTypeTacheProto.NourissageCompteur,
                EnumTypeTache.TraitementDeFichier => EnumTypeTacheProto.TraitementDeFichier,
                EnumTypeTache.RechercheFichierInconnu => EnumTypeTacheProto.RechercheFichierInconnu,
                EnumTypeTache.DependanceFonctionnel => EnumTypeTacheProto.DependanceFonctionnel,
                EnumTypeTache.CorrectionSeuil => EnumTypeTacheProto.CorrectionSeuil,

                EnumTypeTache.ExportationVersSql => EnumTypeTacheProto.ExportationVersSql,

                EnumTypeTache.CalculSynthese => EnumTypeTacheProto.CalculSynthese,

                EnumTypeTache.Reporting => EnumTypeTacheProto.BirtReporting,
                EnumTypeTache.GenerationArchive => EnumTypeTacheProto.GenerationArchive,
                EnumTypeTache.Divers => EnumTypeTacheProto.Divers,
                _ => throw new ArgumentOutOfRangeException(nameof(pObjet), pObjet, null)
            };

            return result;
        }

        #endregion

        #region MessageRessource

        public static MessageRessource ToMessageRessource(this MessageRessourceProto proto)
        {
            var typeRetour = proto.EnumMessageRessourceProto.ToEnumMessageRessource();
            // A message with no Parametres gives a null array. A present but empty list gives a
            // zero-length array.
            var parametres = proto.Parametres?.Liste.ToArray();

            return new MessageRessource(typeRetour, parametres);
        }

        public static MessageRessourceProto ToProto(this MessageRessource objet)
        {
            var result = new MessageRessourceProto
            {
                EnumMessageRessourceProto = objet.MessageRessourceType.ToEnumMessageRessourceProto(),
                Parametres = new ListeStringProto()
            };

            // Repeated string fields reject null entries, so a null parameter throws.
            objet.Parametres?.ForEach(x => result.Parametres.Liste.Add(x));

            return result;
        }

        /// <summary>
        /// Every member is mapped one-to-one by name. A value missing from this table throws, so
        /// new members must be added here and in the reverse mapping.
        /// </summary>
        internal static EnumMessageRessource ToEnumMessageRessource(this EnumMessageRessourceProto proto)
        {
            var result = proto switch
            {
                EnumMessageRessourceProto.Accessible => EnumMessageRessource.Accessible,
                EnumMessageRessourceProto.Action => EnumMessageRessource.Action,
                EnumMessageRessourceProto.AlimentationTable => EnumMessageRessource.AlimentationTable,
                EnumMessageRessourceProto.Autorisation => EnumMessageRessource.Autorisation,
                EnumMessageRessourceProto.ColonneExistantPasEnBase => EnumMessageRessource.ColonneExistantPasEnBase,
                EnumMessageRessourceProto.Contenu => EnumMessageRessource.Contenu,
                EnumMessageRessourceProto.DocumentETL => EnumMessageRessource.DocumentETL,
                EnumMessageRessourceProto.Dossier => EnumMessageRessource.Dossier,
                EnumMessageRessourceProto.ExistePasEnBase => EnumMessageRessource.ExistePasEnBase,
                EnumMessageRessourceProto.Fichier => EnumMessageRessource.Fichier,
                EnumMessageRessourceProto.HistoriqueSauvegardeRestaurationPourRestaurer =>
                    EnumMessageRessource.HistoriqueSauvegardeRestaurationPourRestaurer,
                EnumMessageRessourceProto.IdPourNomExcelExistePas => EnumMessageRessource.IdPourNomExcelExistePas,
                EnumMessageRessourceProto.IdentifiantNaviguation => EnumMessageRessource.IdentifiantNaviguation,
                EnumMessageRessourceProto.InexistantEnBase => EnumMessageRessource.InexistantEnBase,
                EnumMessageRessourceProto.Jot => EnumMessageRessource.Jot,
                EnumMessageRessourceProto.LeFichierNeTerminePasParLaCaractere =>
                    EnumMessageRessource.LeFichierNeTerminePasParLaCaractere,
                EnumMessageRessourceProto.MapAAetePerdue => EnumMessageRessource.MapAAetePerdue,
                EnumMessageRessourceProto.MessageErreurMetier => EnumMessageRessource.MessageErreurMetier,
                EnumMessageRessourceProto.MessageImpossible => EnumMessageRessource.MessageImpossible,
                EnumMessageRessourceProto.NiveauConsommationMemoire => EnumMessageRessource.NiveauConsommationMemoire,
                EnumMessageRessourceProto.NombreMaximaleDeHttpContext =>
                    EnumMessageRessource.NombreMaximaleDeHttpContext,
                EnumMessageRessourceProto.NonDefini => EnumMessageRessource.NonDefini,
                EnumMessageRessourceProto.NonDiponible => EnumMessageRessource.NonDiponible,
                EnumMessageRessourceProto.Parametre => EnumMessageRessource.Parametre,
                EnumMessageRessourceProto.TableauBordCalculeEnCours =>
                    EnumMessageRessource.TableauBordCalculeEnCours,
                EnumMessageRessourceProto.Valeur => EnumMessageRessource.Valeur,
                EnumMessageRessourceProto.ValeurInexistanteEnBase => EnumMessageRessource.ValeurInexistanteEnBase,
                EnumMessageRessourceProto.Voir => EnumMessageRessource.Voir,

                _ => throw new ArgumentOutOfRangeException(nameof(proto), proto, null)
            };

            return result;
        }

        internal static EnumMessageRessourceProto ToEnumMessageRessourceProto(this EnumMessageRessource objet)
        {
            var result = objet switch
            {
                EnumMessageRessource.Accessible => EnumMessageRessourceProto.Accessible,
                EnumMessageRessource.Action => EnumMessageRessourceProto.Action,
                EnumMessageRessource.AlimentationTable => EnumMessageRessourceProto.AlimentationTable,
                EnumMessageRessource.Autorisation => EnumMessageRessourceProto.Autorisation,
                EnumMessageRessource.ColonneExistantPasEnBase => EnumMessageRessourceProto.ColonneExistantPasEnBase,
                EnumMessageRessource.Contenu => EnumMessageRessourceProto.Contenu,
                EnumMessageRessource.DocumentETL => EnumMessageRessourceProto.DocumentETL,
                EnumMessageRessource.Dossier => EnumMessageRessourceProto.Dossier,
                EnumMessageRessource.ExistePasEnBase => EnumMessageRessourceProto.ExistePasEnBase,
                EnumMessageRessource.Fichier => EnumMessageRessourceProto.Fichier,
                EnumMessageRessource.HistoriqueSauvegardeRestaurationPourRestaurer =>
                    EnumMessageRessourceProto.HistoriqueSauvegardeRestaurationPourRestaurer,
                EnumMessageRessource.IdPourNomExcelExistePas => EnumMessageRessourceProto.IdPourNomExcelExistePas,
                EnumMessageRessource.IdentifiantNaviguation => EnumMessageRessourceProto.IdentifiantNaviguation,
                EnumMessageRessource.InexistantEnBase => EnumMessageRessourceProto.InexistantEnBase,
                EnumMessageRessource.Jot => EnumMessageRessourceProto.Jot,
                EnumMessageRessource.LeFichierNeTerminePasParLaCaractere =>
                    EnumMessageRessourceProto.LeFichierNeTerminePasParLaCaractere,
                EnumMessageRessource.MapAAetePerdue => EnumMessageRessourceProto.MapAAetePerdue,
                EnumMessageRessource.MessageErreurMetier => EnumMessageRessourceProto.MessageErreurMetier,
                EnumMessageRessource.MessageImpossible => EnumMessageRessourceProto.MessageImpossible,
                EnumMessageRessource.NiveauConsommationMemoire => EnumMessageRessourceProto.NiveauConsommationMemoire,
                EnumMessageRessource.NombreMaximaleDeHttpContext =>
                    EnumMessageRessourceProto.NombreMaximaleDeHttpContext,
                EnumMessageRessource.NonDefini => EnumMessageRessourceProto.NonDefini,
                EnumMessageRessource.NonDiponible => EnumMessageRessourceProto.NonDiponible,
                EnumMessageRessource.Parametre => EnumMessageRessourceProto.Parametre,
                EnumMessageRessource.TableauBordCalculeEnCours =>
                    EnumMessageRessourceProto.TableauBordCalculeEnCours,
                EnumMessageRessource.Valeur => EnumMessageRessourceProto.Valeur,
                EnumMessageRessource.ValeurInexistanteEnBase => EnumMessageRessourceProto.ValeurInexistanteEnBase,
                EnumMessageRessource.Voir => EnumMessageRessourceProto.Voir,

                _ => throw new ArgumentOutOfRangeException(nameof(objet), objet, null)
            };

            return result;
        }

        #endregion
#endif

        #region LogDetailErreur

        /// <summary>
        /// Absent in, absent out. A null message gives a null value instead of an empty log entry.
        /// </summary>
        public static LogDetailErreur? ToLogDetailErreur(this LogDetailErreurProto? proto)
        {
            LogDetailErreur? result = null;

            if (proto != null)
            {
                result = new LogDetailErreur(
                    serveurVersion: proto.ServeurVersion,
                    clientVersion: proto.ClientVersion,
                    produit: proto.Produit,
                    nomProjet: proto.NomProjet,
                    nomObjet: proto.NomObjet,
                    date: proto.Date,
                    time: proto.Time,
                    nombreDeLigne: proto.NombreDeLigne,
                    destinataires: proto.Destinataires,
                    erreur: proto.Erreur,
                    libelleErreur: proto.LibelleErreur,
                    startDateTime: proto.StartDateTime,
                    launcherId: proto.LauncherId,
                    launcherName: proto.LauncherName,
                    launcherMachine: proto.LauncherMachine,
                    programId: proto.ProgramId,
                    programName: proto.ProgramName,
                    schedulesId: proto.SchedulesId,
                    schedulesName: proto.SchedulesName,
                    schedulesStartDateTime: proto.SchedulesStartDateTime);
            }

            return result;
        }

        /// <summary>
        /// LogDetailErreur is a nullable value type, so its fields are read through Value once the
        /// null case has returned.
        /// </summary>
        public static LogDetailErreurProto? ToProto(this LogDetailErreur? objet)
        {
            if (objet == null)
            {
                return null;
            }

            // Copy the struct once so the initialiser below reads from a single value.
            var o = objet.Value;
            var result = new LogDetailErreurProto
            {
                ServeurVersion = o.ServeurVersion,
                ClientVersion = o.ClientVersion,
                Produit = o.Produit,
                NomProjet = o.NomProjet,
                NomObjet = o.NomObjet,
                Date = o.Date,
                Time = o.Time,
                NombreDeLigne = o.NombreDeLigne,
                LibelleErreur = o.LibelleErreur,
                Erreur = o.Erreur,
                Destinataires = o.Destinataires,
                StartDateTime = o.StartDateTime,
                LauncherId = o.LauncherId,
                LauncherName = o.LauncherName,
                LauncherMachine = o.LauncherMachine,
                ProgramId = o.ProgramId,
                ProgramName = o.ProgramName,
                SchedulesId = o.SchedulesId,
                SchedulesName = o.SchedulesName,
                SchedulesStartDateTime = o.SchedulesStartDateTime
            };

            return result;
        }

        #endregion
    }
}
