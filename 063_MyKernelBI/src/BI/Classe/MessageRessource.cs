/*
 * Pairs a message kind with optional string parameters in an immutable value that data contract
 * serialization reads and writes through its two fields.
 */
namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Message de ressource typé, accompagné de ses paramètres.
    /// </summary>
    [System.Runtime.Serialization.DataContract(Name = "MessageRessource", Namespace = "TelbeZa.DataContract")]
    public readonly struct MessageRessource
    {
        [System.Runtime.Serialization.DataMember(Name = "message_type", IsRequired = false)]
        readonly EnumMessageRessource _enumMessageRessource;

        [System.Runtime.Serialization.DataMember(Name = "parameters", IsRequired = false)]
        readonly string[] _parametres;

        /// <summary>
        /// Shared value whose kind is Vide and whose parameters are null.
        /// </summary>
        public static MessageRessource Vide = new MessageRessource(EnumMessageRessource.Vide);

        /// <summary>
        /// When parametres is omitted, Parametres returns null, not an empty array; a given array
        /// is kept by reference.
        /// </summary>
        public MessageRessource(EnumMessageRessource enumMessageRessource, string[] parametres = null)
        {
            _enumMessageRessource = enumMessageRessource;
            _parametres = parametres;
        }

        public EnumMessageRessource MessageRessourceType
        {
            get { return _enumMessageRessource; }
        }

        public string[] Parametres
        {
            get { return _parametres; }
        }
    }
}
