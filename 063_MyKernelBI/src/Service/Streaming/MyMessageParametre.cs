/*
 * Describes a WCF message whose headers give a folder name, a file name and a file location.
 * MyStreamMessage inherits these headers, which is why this class is not sealed.
 */
using System.ServiceModel;

namespace MyKernel.BI.Service.Streaming
{
    [MessageContract]
    public class MyMessageParametre
    {
        private string _nomDossier;
        private string _nomFichier;
        private EnumEmplacementFichier _emplacement;

        public MyMessageParametre()
        {
        }

        /// <summary>
        /// Sets all three headers. The parameterless constructor leaves them at their defaults for
        /// the serializer to fill in.
        /// </summary>
        public MyMessageParametre(string nomDossier, string nomFichier, EnumEmplacementFichier emplacement)
        {
            NomDossier = nomDossier;
            NomFichier = nomFichier;
            Emplacement = emplacement;
        }

        /// <summary>
        /// The header names are the wire names, so changing them breaks existing message exchanges.
        /// </summary>
        [MessageHeader(Name = "FolderName")]
        public string NomDossier
        {
            get => _nomDossier;
            set => _nomDossier = value;
        }

        [MessageHeader(Name = "FileName")]
        public string NomFichier
        {
            get => _nomFichier;
            set => _nomFichier = value;
        }

        [MessageHeader(Name = "FileLocation")]
        public EnumEmplacementFichier Emplacement
        {
            get => _emplacement;
            set => _emplacement = value;
        }
    }
}
