/*
 * Converts between the gRPC messages of the expedition client and their business-side types,
 * mostly as extension methods. Enum pairs map case by case and throw on any value without a match.
 * Certificates and FTP welcome results carry their dates through Timestamp in UTC. Lists of ints
 * or strings fill the repeated field of a wrapper message. A model with its fields travels through
 * a persistent group: the model saves itself into a dictionary group, which becomes binary and
 * then a message, and the reverse path loads a new model from the same chain.
 */
using Google.Protobuf.WellKnownTypes;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.RPC.Client.Converters;
using MyMessenger.BI.BI.MyEnum;
using MyMessenger.BI.Service;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using TelbeZa.RPC;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MyMessenger.RPC.Client.Converters
{
    public static class ConverterExpeditionHelper
    {

        /// <summary>
        /// Only the two handled values map; any other throws ArgumentOutOfRangeException, so a new
        /// member of EnumParallelisation must also be added here and in the reverse conversion
        /// below.
        /// </summary>
        internal static EnumParallelisationProto ToEnumParallelisationProto(this MyKernel.BI.BI.MyEnum.EnumParallelisation proto)
        {
            switch (proto)
            {
                case MyKernel.BI.BI.MyEnum.EnumParallelisation.Sequentiel:
                    return EnumParallelisationProto.Sequentiel;
                case MyKernel.BI.BI.MyEnum.EnumParallelisation.Task:
                    return EnumParallelisationProto.Task;
                default:
                    throw new ArgumentOutOfRangeException(nameof(proto), proto, null);
            }
        }

        public static MyKernel.BI.BI.MyEnum.EnumParallelisation ToEnumParallelisation(this EnumParallelisationProto proto)
        {
            switch (proto)
            {
                case EnumParallelisationProto.Sequentiel:
                    return MyKernel.BI.BI.MyEnum.EnumParallelisation.Sequentiel;
                case EnumParallelisationProto.Task:
                    return MyKernel.BI.BI.MyEnum.EnumParallelisation.Task;
                default:
                    throw new ArgumentOutOfRangeException(nameof(proto), proto, null);
            }
        }

        #region Certificat

        /// <summary>
        /// Maps the wire result of an FTP connection attempt back to the business enum; an
        /// unmatched value, such as a new proto member, throws rather than falling back to a
        /// default.
        /// </summary>
        private static EnumConnexionFTP ToEnum(this EnumConnexionFTPProto proto)
        {
            switch (proto)
            {
                case EnumConnexionFTPProto.Echoued:
                    return EnumConnexionFTP.Echoued;
                case EnumConnexionFTPProto.ProblemeCertificat:
                    return EnumConnexionFTP.ProblemeCertificat;
                case EnumConnexionFTPProto.Reussie:
                    return EnumConnexionFTP.Reussie;
                default:
                    throw new ArgumentOutOfRangeException(nameof(proto), proto, null);
            }
        }
        
        private static EnumConnexionFTPProto ToProto(this EnumConnexionFTP enumConnexionFTP)
        {
            switch (enumConnexionFTP)
            {
                case EnumConnexionFTP.Echoued:
                    return EnumConnexionFTPProto.Echoued;
                case EnumConnexionFTP.ProblemeCertificat:
                    return EnumConnexionFTPProto.ProblemeCertificat;
                case EnumConnexionFTP.Reussie:
                    return EnumConnexionFTPProto.Reussie;
                default:
                    throw new ArgumentOutOfRangeException(nameof(enumConnexionFTP), enumConnexionFTP, null);
            }
        }

        /// <summary>
        /// ToDateTime yields UTC, and ToLocalTime mirrors the ToUniversalTime call in ToProto
        /// below: a certificate effective at 10:00 local time under a UTC+2 offset goes out as
        /// 08:00 UTC and comes back as 10:00.
        /// </summary>
        private static CertificatFTP ToObjet(this CertificatFTPProto certificat)
        {
            return new CertificatFTP(certificat.EffectiveDateTime.ToDateTime().ToLocalTime(), 
                                     certificat.ExpirationDateTime.ToDateTime().ToLocalTime(),
                                     certificat.NumeroSerie ,certificat.PublicKey, 
                                     certificat.Empreinte,
                                     certificat.Subject, 
                                     certificat.Issuer);
        }
       

        /// <summary>
        /// Timestamp.FromDateTime rejects DateTime values whose Kind is not UTC, which is why both
        /// dates go through ToUniversalTime first.
        /// </summary>
        private static CertificatFTPProto ToProto(this CertificatFTP certificatFtp)
        {
            return new CertificatFTPProto
            {
                EffectiveDateTime = Timestamp.FromDateTime(certificatFtp.EffectiveDateTime.ToUniversalTime()),
                Empreinte = certificatFtp.Empreinte,
                ExpirationDateTime = Timestamp.FromDateTime(certificatFtp.ExpirationDateTime.ToUniversalTime()),
                NumeroSerie = certificatFtp.NumeroSerie,
                Issuer = certificatFtp.Issuer,
                PublicKey = certificatFtp.PublicKey,
                Subject = certificatFtp.Subject
            };
        }

      

        #endregion
        

        /// <summary>
        /// The collection initializer hands the whole list to the repeated field's Add, copying
        /// every id in order; an empty list gives an empty message.
        /// </summary>
        public static ListeIdExpeditionProto ToProto(this List<int> objet)
        {
            return new ListeIdExpeditionProto
            {
                Liste = {objet}
                
            };
        }
       

        public static ListDirectoryFTPProto ToListDirectoryFTPProto(this List<string> objet)
        {
            return new ListDirectoryFTPProto
            {
                Liste = {objet}
            };
        }

        /// <summary>
        /// The certificate is optional in the message; when it is absent, the null-conditional
        /// passes null to the constructor instead of converting it.
        /// </summary>
        internal static RetourWelcomeFTP ToRetourWelcomeFTP(this RetourWelcomeFTPProto retourWelcomeFTP)
        {
            return new RetourWelcomeFTP(
                retourWelcomeFTP.Result.ToEnum(),
                retourWelcomeFTP.Message,
                retourWelcomeFTP.Detail,
                retourWelcomeFTP.Certificat?.ToObjet()
                );

        }
        /// <summary>
        /// Mirrors ToRetourWelcomeFTP: a result without a certificate is sent without one, and the
        /// result enum goes through the private mapping that throws on unknown values.
        /// </summary>
        public static RetourWelcomeFTPProto ToProto(this RetourWelcomeFTP retourWelcomeFTP)
        {
            return new RetourWelcomeFTPProto
            {
                Result = retourWelcomeFTP.Result.ToProto(),
                Certificat = retourWelcomeFTP.Certificat?.ToProto(),
                Detail = retourWelcomeFTP.Detail,
                Message = retourWelcomeFTP.Message
            };
        }


        /// <summary>
        /// Each pair goes through the single-pair overload below, appended in list order, so the
        /// message keeps the caller's sequence.
        /// </summary>
        public static ModelesEtChampsUtilisedProto ToProto(this IReadOnlyList<Tuple<Modele, IReadOnlyList<Champ>>> modelesEtChampsUtilised)
        {
            var proto = new ModelesEtChampsUtilisedProto();

            modelesEtChampsUtilised.ForEach(m =>
            {
                proto.ModelesEtChampsUtilised.Add(m.ToProto());
            });

            return proto;
        }

        public static ModeleEtChampsProto ToProto(this Tuple<Modele, IReadOnlyList<Champ>> modeleEtChamps)
        {
            var proto = new ModeleEtChampsProto();

            // The group is named after the message type, and the model writes itself into it with
            // the Historique option; the matching Charger call in ToObjet uses the same option.
            var gpModele = new GroupePersistantDico($"{nameof(ModeleEtChampsProto)}");
            modeleEtChamps.Item1.Enregistrer(gpModele, EnumEnregistrerArgs.Historique);

            // The dictionary group is flattened to binary before becoming a message; ToObjet
            // undoes these two steps in reverse order.
            proto.Modele = gpModele.ToGroupePersistantBinaire().ToProto();
            
            // Each field converts on its own through its ToProto and is appended in list order.
            modeleEtChamps.Item2.ForEach(ch =>
            {
                proto.Champs.Add(ch.ToProto());
            });

            return proto;
        }


        /// <summary>
        /// Rebuilds the pairs in message order and returns them read-only, so the caller sees the
        /// same sequence the sender built.
        /// </summary>
        public static IReadOnlyList<Tuple<Modele, IReadOnlyList<Champ>>> ToModelesEtChampsUtilised(this ModelesEtChampsUtilisedProto proto)
        {
            var modelesEtChampsUtilised = new List<Tuple<Modele, IReadOnlyList<Champ>>>();

            proto.ModelesEtChampsUtilised.ForEach(m =>
            {
                modelesEtChampsUtilised.Add(m.ToObjet());
            });

            return modelesEtChampsUtilised.ToReadOnlyList();
        }

        private static Tuple<Modele, IReadOnlyList<Champ>> ToObjet(this ModeleEtChampsProto proto)
        {
            var modele = new Modele();
            // A fresh model is loaded by undoing the chain from ToProto above: message to binary
            // group, binary to dictionary group, then Charger with the same Historique option.
            modele.Charger(proto.Modele.ToGroupePersistantBinaire().ToGroupePersistantDico(), EnumEnregistrerArgs.Historique, false);

            var champs = new List<Champ>();

            proto.Champs.ForEach(gp =>
            {
                champs.Add(gp.ToObjet());
            });

            return new Tuple<Modele, IReadOnlyList<Champ>>(modele, champs.ToReadOnlyList());
        }

    }
}
