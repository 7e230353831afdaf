using MyException.FW.Interface;
using System.Runtime.Serialization;

namespace GalroVik.FW.Classe
{
    /// <summary>
    /// Classe immutable gérant le retour d'une opération qui soit peut réussir soit peut rencontrer une erreur
    /// </summary>
    [DataContract(Name = "ReturnWithError")]
    public sealed class RetourAvecErreurCompatibilite : IRetourAvecErreur
    {
        /// <summary>Instance de retour spécifiant que l'opération c'est déroulée avec succès</summary>
        public static readonly RetourAvecErreurCompatibilite OperationReussie = new RetourAvecErreurCompatibilite();

        /// <summary>Constructeur prive card il doit y avoir une instance qui représente le succès car un succès n'aura jamais d'autre valeur</summary>
        private RetourAvecErreurCompatibilite()
        {
            this.isOperationReussie = true;
            this.isCancelled = false;
            this.messageErreur = string.Empty;
            this.detailErreur = string.Empty;
            this.isException = false;
            this.pileAppel = string.Empty;
        }

        /// <summary>/// L'opération c'est elle déroulée avec succès?/// </summary>
        [DataMember(Name = "IsSuccessfulOperation")]
        private readonly bool isOperationReussie;
        /// <summary>L'opération est elle déroulée avec succès?</summary>
        public bool IsOperationReussie { get { return isOperationReussie; } }


        /// <summary>/// L'opération à elle été annulée?/// </summary>
        [DataMember(Name = "IsCancelled")]
        private readonly bool isCancelled;
        /// <summary>/// L'opération à elle été annulée?/// </summary>
        public bool IsAnnuled { get { return isCancelled; } }


        /// <summary>L'eventuel message accompagnant</summary>
        [DataMember(Name = "ErrorMessage")]
        private readonly string messageErreur;
        /// <summary>L'eventuel message accompagnant</summary>
        public string MessageErreur { get { return messageErreur; } }


        /// <summary>Un eventuel détail apportant plus d'information à propos de l'erreur</summary>
        [DataMember(Name = "ErrorDetail")]
        private readonly string detailErreur;
        /// <summary>Un eventuel détail apportant plus d'information à propos de l'erreur</summary>
        public string DetailErreur { get { return detailErreur; } }


        /// <summary>/// Cette erreur à t'elle été causée par une exception
        /// non attendue dans le code?/// </summary>
        [DataMember(Name = "IsException")]
        private readonly bool isException;
        /// <summary>/// Cette erreur à t'elle été causée par une exception
        /// non attendue dans le code?/// </summary>
        public bool IsException { get { return isException; } }

        /// <summary>/// Une eventuel pile d'appel si</summary>
        [DataMember(Name = "StackTrace")]
        private readonly string pileAppel;
        /// <summary>/// Une eventuel pile d'appel si</summary>
        public string PileAppel { get { return pileAppel; } }
    }
}
