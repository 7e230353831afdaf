using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using System.Runtime.Serialization;
namespace MyKernel.BI.Service
{
    /// <summary>
    ///     Jeton contenant un état de traitement a diffuser entre le ControleurSystem et le traitement du serveur
    /// </summary>
    [DataContract(Name = "TreatmentStateToken", Namespace = "TelbeZa.DataContract")]
    public sealed class JetonEtatTraitement
    {
        /// <summary>
        /// Jeton du destinataire de l'état du traitement
        /// </summary>
        [DataMember(Name = "Token")] private readonly Jeton _jeton;

        /// <summary>
        /// Etat du traitement
        /// </summary>
        [DataMember(Name = "ExecutionState")]
        private readonly EnumEtatTraitement _etatTraitement;

        /// <summary>
        ///     Constructeur nominal
        /// </summary>
        /// <param name="jeton">Jeton de la session en cours pour cet utilisateur</param>
        /// <param name="enumEtatTraitement">Etat du tratiement a transmetre</param>
        public JetonEtatTraitement(Jeton jeton, EnumEtatTraitement enumEtatTraitement)
        {
            // The token and state are serialized under the contract names Token and
            // ExecutionState; renaming those would break peers that rely on the data contract.
            _jeton = jeton;
            _etatTraitement = enumEtatTraitement;
        }

        /// <summary>
        /// Jeton de session
        /// </summary>
        public Jeton Jeton => _jeton;

        /// <summary>
        ///     Etat du traitement
        /// </summary>
        public EnumEtatTraitement EnumEtatTraitement => _etatTraitement;
    }
}
