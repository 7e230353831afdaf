using System.Runtime.Serialization;

namespace MyPersistance.FW.Persistance.Classe
{
    /// <summary>
    /// Forme binaire d'un arbre persistant (ConvertisseurToBinaire), celle qui passe sur le réseau :
    /// en octets, ou en texte base 64 dans les messages RPC. Empty (aucun octet) se relit en groupe vide.
    /// </summary>
    [DataContract(Name = "PersistentBinaryGroup", Namespace = "TelbeZa.DataContract")]
    public readonly partial struct GroupePersistantBinaire
    {
        public static readonly GroupePersistantBinaire Empty = default;

        [DataMember(Name = "Data")]
        private readonly byte[] _octets;

        public GroupePersistantBinaire(byte[] octets)
        {
            _octets = octets;
        }

        /// <summary> Relit le texte base 64 de GetMessage (vide : Empty) </summary>
        public GroupePersistantBinaire(string message) : this(string.IsNullOrEmpty(message) ? null : Convert.FromBase64String(message))
        {
        }

        public bool IsEmpty() => _octets == null || _octets.Length == 0;

        /// <summary> Copie des octets </summary>
        public byte[] ToArray() => _octets == null ? Array.Empty<byte>() : (byte[])_octets.Clone();

        public static GroupePersistantBinaire Creer(DonneePersistanteBase donnee)
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(stream))
                {
                    ConvertisseurToBinaire.ToBinaire(donnee, writer);
                }
                return new GroupePersistantBinaire(stream.ToArray());
            }
        }

        public static GroupePersistantBinaire CreerFromBinaire(byte[] octets) => new GroupePersistantBinaire(octets);

        public GroupePersistantBinaire ToGroupePersistantBinaire() => this;

        public DonneePersistanteBase ToDonneePersistante()
        {
            if (IsEmpty())
            {
                return new GroupePersistantDico(string.Empty);
            }
            using (var reader = new BinaryReader(new MemoryStream(_octets, false)))
            {
                return ConvertisseurFromBinaire.CreerFromBinaire(reader);
            }
        }

        /// <summary> Le dictionnaire écrit ; InvalidCastException si les octets sont ceux d'une liste </summary>
        public GroupePersistantDico ToGroupePersistantDico() => (GroupePersistantDico)ToDonneePersistante();

        public GroupePersistantList ToGroupePersistantList() => IsEmpty() ? new GroupePersistantList(string.Empty) : (GroupePersistantList)ToDonneePersistante();

        /// <summary> Texte base 64 porté par les messages RPC (vide pour Empty) </summary>
        public string GetMessagePourProto() => IsEmpty() ? string.Empty : Convert.ToBase64String(_octets);

        public string GetMessage() => GetMessagePourProto();

        /// <summary> Ecrit les octets dans le flux (signature d'écriture d'une entrée de zip) </summary>
        public void EnregistrerFichierBinaire(string nomEntree, Stream stream)
        {
            if (!IsEmpty())
            {
                stream.Write(_octets, 0, _octets.Length);
            }
        }

        /// <summary> Ecrit l'arbre en XML (UTF-8) dans le flux </summary>
        public void EnregistrerFichierXML(string nomEntree, Stream stream)
        {
            ToDonneePersistante().EnregistrerFichierXML(nomEntree, stream);
        }

        public static GroupePersistantBinaire GetGroupePersistantBinairePourProto(string message)
        {
            return string.IsNullOrEmpty(message) ? Empty : new GroupePersistantBinaire(Convert.FromBase64String(message));
        }
    }
}
