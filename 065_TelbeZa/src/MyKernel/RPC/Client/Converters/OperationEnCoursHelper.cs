/*
 * Converts the running-operations data between its protobuf messages and the domain types, in both
 * directions, as extension methods. An operation set carries a message and a list of tasks. Each
 * task is mapped field by field, and its token, task type and progress state go through their own
 * converters. Dates travel as UTC protobuf timestamps and are held as local time on the domain
 * side. The enum mappings are one-to-one and throw for any value they don't list, so a value added
 * to either enum needs a case in both directions.
 */
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Service;
using TelbeZa.RPC;
using MyIdentity.Service.Converters;
using System;
using System.Collections.Generic;
using Google.Protobuf.Collections;
using Google.Protobuf.WellKnownTypes;
using MyCore.FW.Helper;

namespace MyKernel.RPC.Client.Converters
{
    public static class OperationEnCoursHelper
    {
        /// <summary>
        /// Rebuilds the domain object from the wire message. ToListTacheEnCours turns the repeated
        /// task field into a new List of domain tasks.
        /// </summary>
        public static OperationsEnCours ToOperationsEnCours(this OperationsEnCoursProto proto)
        {
            return new OperationsEnCours(proto.Message, proto.ListeTacheEnCours.ToListTacheEnCours());
        }

        /// <summary>
        /// The running operations, or the error that the server sent instead.
        /// </summary>
        public static MyException.FW.Classe.RetourAvecErreur<OperationsEnCours> ToRetours(this RetourAvecErreurOperationsEnCoursResponse proto)
        {
            // A set error message wins. In generated protobuf code an unset message field reads as
            // null, so a non-null Erreur means a failure was reported, and its converter builds
            // the error result. Otherwise the operations are converted and wrapped, with true
            // passed as the second constructor argument.
            return proto.Erreur != null ? proto.Erreur.ToRetour<OperationsEnCours>() : new MyException.FW.Classe.RetourAvecErreur<OperationsEnCours>(proto.OperationsEnCours.ToOperationsEnCours(), true);
        }

        public static OperationsEnCoursProto ToProto(this OperationsEnCours objet)
        {
            return new OperationsEnCoursProto()
            {
                Message = objet.Message,
                ListeTacheEnCours = {objet.TachesEnCours.ToProto()}
            };
        }

        private static List<TacheEnCours> ToListTacheEnCours(this RepeatedField<TacheEnCoursProto> @as)
        {
            var result = new List<TacheEnCours>();
            // Each wire task is converted through ToObjet and appended, so the result holds as
            // many tasks as the message. A task that fails to convert aborts the whole list.
            @as.ForEach(tacheProto => result.Add(tacheProto.ToObjet()));
            return result;
        }
        
        private static RepeatedField<TacheEnCoursProto> ToProto(this IReadOnlyList<TacheEnCours> @as)
        {
            // Builds a fresh repeated field, which the caller then adds into the message it is
            // building.
            var result = new RepeatedField<TacheEnCoursProto>();
            @as.ForEach(tache => result.Add(tache.ToProto()));
            return result;
        }
        
        private static TacheEnCours ToObjet(this TacheEnCoursProto @as)
        {
            // On the wire the launch date is a UTC timestamp. ToDateTime returns it as UTC and
            // ToLocalTime shifts it to the machine's zone, so the same instant reads differently
            // on machines in different zones. The task type and progress state go through the enum
            // mappings below, which throw on values they don't know.
            return new TacheEnCours(@as.Jeton.ToJeton(), @as.IdProgrammation, @as.NomTache, @as.DateLancement.ToDateTime().ToLocalTime(),
                @as.TypeTache.ToObjet(), @as.EtatProgression.ToEnumEtatProgression(), @as.IdTache, @as.IdItem, @as.ProgramId);
        }

        private static TacheEnCoursProto ToProto(this TacheEnCours @as)
        {
            return new TacheEnCoursProto()
            {
                Jeton = @as.Jeton.ToProto(),
                IdProgrammation = @as.IdProgrammation,
                NomTache = @as.NomTache,
                DateLancement = Timestamp.FromDateTime(@as.DateLancement.ToUniversalTime()),
                TypeTache = @as.TypeTache.ToProto(),
                EtatProgression = @as.EtatProgression.ToProto(),
                IdTache = @as.IdTache,
                IdItem = @as.IdItem,
                ProgramId = @as.ProgramId
            };
        }
        
        private static EnumTypeTache ToObjet(this EnumTypeTacheProto @as)
        {
            // Maps each wire task type to the domain value of the same meaning; the names differ
            // only in casing for Etl and RequeteSql. A wire value with no case throws
            // ArgumentOutOfRangeException, which propagates and stops the conversion of the whole
            // task list.
            switch (@as)
            {
                case EnumTypeTacheProto.Programmation:
                    return EnumTypeTache.Programmation;
                case EnumTypeTacheProto.Etl:
                    return EnumTypeTache.ETL;
                case EnumTypeTacheProto.Modele:
                    return EnumTypeTache.Modele;
                case EnumTypeTacheProto.Expedition:
                    return EnumTypeTache.Expedition;
                case EnumTypeTacheProto.Diffusion:
                    return EnumTypeTache.Diffusion;
                case EnumTypeTacheProto.Commande:
                    return EnumTypeTache.Commande;
                case EnumTypeTacheProto.RequeteTexte:
                    return EnumTypeTache.RequeteTexte;
                case EnumTypeTacheProto.RequeteExcel:
                    return EnumTypeTache.RequeteExcel;
                case EnumTypeTacheProto.RequeteSql:
                    return EnumTypeTache.RequeteSQL;
                case EnumTypeTacheProto.CreationTableau:
                    return EnumTypeTache.CreationTableau;
                case EnumTypeTacheProto.Persistance:
                    return EnumTypeTache.Persistance;
                case EnumTypeTacheProto.RequeteWebService:
                    return EnumTypeTache.RequeteWebService;
                default:
                    throw new ArgumentOutOfRangeException(nameof(@as), @as, null);
            }
        }

        private static EnumTypeTacheProto ToProto(this EnumTypeTache @as)
        {
            // Inverse of the mapping above. The two switches must list the same twelve values so
            // that a task type survives a round trip unchanged.
            switch (@as)
            {
                case EnumTypeTache.Programmation:
                    return EnumTypeTacheProto.Programmation;
                case EnumTypeTache.ETL:
                    return EnumTypeTacheProto.Etl;
                case EnumTypeTache.Modele:
                    return EnumTypeTacheProto.Modele;
                case EnumTypeTache.Expedition:
                    return EnumTypeTacheProto.Expedition;
                case EnumTypeTache.Diffusion:
                    return EnumTypeTacheProto.Diffusion;
                case EnumTypeTache.Commande:
                    return EnumTypeTacheProto.Commande;
                case EnumTypeTache.RequeteTexte:
                    return EnumTypeTacheProto.RequeteTexte;
                case EnumTypeTache.RequeteExcel:
                    return EnumTypeTacheProto.RequeteExcel;
                case EnumTypeTache.RequeteSQL:
                    return EnumTypeTacheProto.RequeteSql;
                case EnumTypeTache.CreationTableau:
                    return EnumTypeTacheProto.CreationTableau;
                case EnumTypeTache.Persistance:
                    return EnumTypeTacheProto.Persistance;
                case EnumTypeTache.RequeteWebService:
                    return EnumTypeTacheProto.RequeteWebService;
                default:
                    throw new ArgumentOutOfRangeException(nameof(@as), @as, null);
            }
        }

        /// <summary>
        /// Public mapping of the ten progress states from their wire form. Each listed state maps
        /// to the domain state of the same name, and any other value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static EnumEtatProgression ToEnumEtatProgression(this EnumEtatProgressionProto proto)
        {
            switch (proto)
            {
                case EnumEtatProgressionProto.Inconnu:
                    return EnumEtatProgression.Inconnu;
              case EnumEtatProgressionProto.EnCours:
                    return EnumEtatProgression.EnCours;
              case EnumEtatProgressionProto.Termine:
                    return EnumEtatProgression.Termine;
              case EnumEtatProgressionProto.Probleme:
                    return EnumEtatProgression.Probleme;
              case EnumEtatProgressionProto.TermineAvecProbleme:
                    return EnumEtatProgression.TermineAvecProbleme;
              case EnumEtatProgressionProto.Erreur:
                    return EnumEtatProgression.Erreur;
              case EnumEtatProgressionProto.TermineAvecErreur:
                    return EnumEtatProgression.TermineAvecErreur;
              case EnumEtatProgressionProto.Annule:
                    return EnumEtatProgression.Annule;
              case EnumEtatProgressionProto.EnPause:
                    return EnumEtatProgression.EnPause;
              case EnumEtatProgressionProto.EnAttente:
                    return EnumEtatProgression.EnAttente;
              default:
                    throw new ArgumentOutOfRangeException(nameof(proto), proto, null);
            }
        }
        
        /// <summary>
        /// Inverse of ToEnumEtatProgression, used when a task is encoded. A domain state with no
        /// case throws instead of being sent as some default.
        /// </summary>
        public static EnumEtatProgressionProto ToProto(this EnumEtatProgression objet)
        {
            switch (objet)
            {
                case EnumEtatProgression.Inconnu:
                    return EnumEtatProgressionProto.Inconnu;
                case EnumEtatProgression.EnCours:
                    return EnumEtatProgressionProto.EnCours;
                case EnumEtatProgression.Termine:
                    return EnumEtatProgressionProto.Termine;
                case EnumEtatProgression.Probleme:
                    return EnumEtatProgressionProto.Probleme;
                case EnumEtatProgression.TermineAvecProbleme:
                    return EnumEtatProgressionProto.TermineAvecProbleme;
                case EnumEtatProgression.Erreur:
                    return EnumEtatProgressionProto.Erreur;
                case EnumEtatProgression.TermineAvecErreur:
                    return EnumEtatProgressionProto.TermineAvecErreur;
                case EnumEtatProgression.Annule:
                    return EnumEtatProgressionProto.Annule;
                case EnumEtatProgression.EnPause:
                    return EnumEtatProgressionProto.EnPause;
                case EnumEtatProgression.EnAttente:
                    return EnumEtatProgressionProto.EnAttente;
                default:
                    throw new ArgumentOutOfRangeException(nameof(objet), objet, null);
            }
        }
    }
}
