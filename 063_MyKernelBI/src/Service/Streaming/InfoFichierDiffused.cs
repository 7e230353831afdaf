/*
 * Describes a WCF message that carries a file stream in its body, with the destination path, the
 * move path and the persisted identifier as headers. The identifier is either given already in
 * binary form or converted from an IdentifiantConnexion.
 */
using System.IO;
using System.ServiceModel;
using MyKernel.BI.BI.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.Service.Streaming
{
    [MessageContract]
    public sealed class InfoFichierDiffused
    {
        private string _pathDestination;
        private string _pathDeplacement;
        private GroupePersistantBinaire _gbIdentifiant;
        private Stream _fichier;

        public InfoFichierDiffused()
        {
        }

        /// <summary>
        /// Saves the identifier into a dictionary group keyed by its Cle, then converts it to
        /// binary for the header. The identifier must not be null.
        /// </summary>
        public InfoFichierDiffused(Stream fichier, string pathDestination, string pathDeplacement, IdentifiantConnexion identifiant)
        {
            PathDestination = pathDestination;
            PathDeplacement = pathDeplacement;
            Fichier = fichier;

            var dico = new GroupePersistantDico(identifiant.Cle);
            identifiant.Enregistrer(dico, EnumEnregistrerArgs.Como);
            GbIdentifiant = dico.ToGroupePersistantBinaire();
        }

        public InfoFichierDiffused(Stream fichier, string pathDestination, string pathDeplacement, GroupePersistantBinaire identifiant)
        {
            PathDestination = pathDestination;
            PathDeplacement = pathDeplacement;
            Fichier = fichier;
            GbIdentifiant = identifiant;
        }

        /// <summary>
        /// The header names are the wire names. Renaming any of them changes the message expected
        /// by the other side.
        /// </summary>
        [MessageHeader(Name = "DestinationPath")]
        public string PathDestination
        {
            get => _pathDestination;
            set => _pathDestination = value;
        }

        [MessageHeader(Name = "MovePath")]
        public string PathDeplacement
        {
            get => _pathDeplacement;
            set => _pathDeplacement = value;
        }

        [MessageHeader(Name = "ids")]
        public GroupePersistantBinaire GbIdentifiant
        {
            get => _gbIdentifiant;
            set => _gbIdentifiant = value;
        }

        /// <summary>
        /// The stream is the only body member, as WCF streamed message contracts require.
        /// </summary>
        [MessageBodyMember(Name = "Stream")]
        public Stream Fichier
        {
            get => _fichier;
            set => _fichier = value;
        }
    }
}
