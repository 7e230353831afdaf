using System.Diagnostics;
using System.Runtime.Serialization;
using MyException.FW.Helper;
using MyException.FW.Interface;

namespace MyException.FW.Classe
{
    /// <summary>
    /// Base immutable des retours d'une opération qui soit peut réussir soit peut rencontrer une erreur
    /// </summary>
    [DataContract(Name = "ReturnWithErrorBase", Namespace = "TelbeZa.DataContract")]
    public abstract partial class RetourAvecErreurBase : IRetourAvecErreur
    {
        [DataMember(Name = "IsSuccessfulOperation")]
        private readonly bool isOperationReussie;

        [DataMember(Name = "IsCancelled")]
        private readonly bool isAnnuled;

        [DataMember(Name = "ErrorMessage")]
        private readonly string messageErreur;

        [DataMember(Name = "ErrorDetail")]
        private readonly string detailErreur;

        [DataMember(Name = "IsException")]
        private readonly bool isException;

        [DataMember(Name = "StackTrace")]
        private readonly string pileAppel;

        /// <summary>Retour complet; annulé et réussi à la fois est impossible</summary>
        protected RetourAvecErreurBase(bool isOperationReussie, bool isAnnuled, string message, string detailErreur = null, bool isAvecPileAppel = false, string pileAppel = null)
        {
            if (isAnnuled && isOperationReussie) { throw new ArgumentException("Résultat impossible - annulé et réussi"); }

            this.isOperationReussie = isOperationReussie;
            this.isAnnuled = isAnnuled;
            this.messageErreur = message;
            this.detailErreur = detailErreur;
            this.isException = isAvecPileAppel;
            this.pileAppel = pileAppel;
        }

        /// <summary>
        /// Erreur venant d'une exception: le message est celui donné, sinon celui de l'exception; le détail
        /// porte les messages de toutes les exceptions internes et la pile d'appel n'est ajoutée que sur demande.
        /// </summary>
        protected RetourAvecErreurBase(Exception e, bool isAvecPileAppel = false, string message = null)
            : this(false, false, message ?? e?.Message, e?.GetMessage(false), isAvecPileAppel && e != null, isAvecPileAppel ? e?.GetMessage(true) : null) { }

        /// <summary>Copie l'état d'un autre retour</summary>
        protected RetourAvecErreurBase(IRetourAvecErreur retourAvecErreur)
            : this(retourAvecErreur.IsOperationReussie, retourAvecErreur.IsAnnuled, retourAvecErreur.MessageErreur, retourAvecErreur.DetailErreur, retourAvecErreur.IsException, retourAvecErreur.PileAppel) { }

        /// <summary>L'opération s'est-elle déroulée avec succès?</summary>
        public bool IsOperationReussie => isOperationReussie;

        /// <summary>L'opération a-t-elle été annulée?</summary>
        public bool IsAnnuled => isAnnuled;

        /// <summary>L'éventuel message accompagnant</summary>
        public string MessageErreur => messageErreur;

        /// <summary>Un éventuel détail apportant plus d'information à propos de l'erreur</summary>
        public string DetailErreur => detailErreur;

        /// <summary>L'erreur porte-t-elle la pile d'appel d'une exception?</summary>
        public bool IsException => isException;

        /// <summary>La pile d'appel est-elle portée par le retour?</summary>
        public bool IsAvecPileAppel => isException;

        /// <summary>Une éventuelle pile d'appel</summary>
        public string PileAppel => pileAppel;

    }

    /// <summary>
    /// Classe immutable gérant le retour d'une opération qui soit peut réussir soit peut rencontrer une erreur
    /// </summary>
    [DebuggerDisplay("Reussie = {IsOperationReussie}, Message = {MessageErreur}")]
    [DataContract(Name = "ReturnWithError", Namespace = "TelbeZa.DataContract")]
    public partial class RetourAvecErreur : RetourAvecErreurBase
    {
        /// <summary>Instance de retour spécifiant que l'opération s'est déroulée avec succès</summary>
        public static readonly RetourAvecErreur OperationReussie = new RetourAvecErreur();

        /// <summary>Retour d'une opération réussie (même instance que <see cref="OperationReussie"/>)</summary>
        public static RetourAvecErreur RetourOk => OperationReussie;

        /// <summary>Opération réussie</summary>
        public RetourAvecErreur() : base(true, false, null, null, false, null) { }

        /// <summary>Retour réussi ou en erreur avec son message</summary>
        public RetourAvecErreur(bool isOperationReussie, string message = null, string detailErreur = null, bool isAvecPileAppel = false, string pileAppel = null)
            : base(isOperationReussie, false, message, detailErreur, isAvecPileAppel, pileAppel) { }

        /// <summary>Retour complet; annulé et réussi à la fois est impossible</summary>
        public RetourAvecErreur(bool isOperationReussie, bool isAnnuled, string message, string detailErreur = null, bool isAvecPileAppel = false, string pileAppel = null)
            : base(isOperationReussie, isAnnuled, message, detailErreur, isAvecPileAppel, pileAppel) { }

        /// <summary>Erreur avec son message</summary>
        public RetourAvecErreur(string message, string detailErreur = null) : base(false, false, message, detailErreur, false, null) { }

        /// <summary>Erreur venant d'une exception</summary>
        public RetourAvecErreur(Exception e, bool isAvecPileAppel = false, string message = null) : base(e, isAvecPileAppel, message) { }

        /// <summary>Copie l'état d'un autre retour</summary>
        public RetourAvecErreur(IRetourAvecErreur retourAvecErreur) : base(retourAvecErreur) { }
    }
}
