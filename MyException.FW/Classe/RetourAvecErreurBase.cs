using System.Runtime.Serialization;
using MyException.FW.Interface;

namespace MyException.FW.Classe
{
    /// <summary>Base des retours portant une valeur</summary>
    [DataContract(Name = "ReturnWithErrorBase", Namespace = "TelbeZa.DataContract")]
    public abstract partial class RetourAvecErreurBase<T> : RetourAvecErreur, IRetourAvecErreur<T>
    {
        [DataMember(Name = "Return")]
        private T retour;

        protected RetourAvecErreurBase(T retour, bool reussie = true, bool isAnnuled = false, string messageErreur = null, string detailErreur = null, bool isAvecPileAppel = false, string pileAppel = null)
            : base(reussie, isAnnuled, messageErreur, detailErreur, isAvecPileAppel, pileAppel)
        {
            this.retour = retour;
        }

        /// <summary>Erreur sans valeur</summary>
        protected RetourAvecErreurBase(string messageErreur, string detailErreur = null) : base(messageErreur, detailErreur) { }

        /// <summary>Erreur venant d'une exception, sans valeur</summary>
        protected RetourAvecErreurBase(Exception ex, bool isAvecPileAppel = false, string message = null) : base(ex, isAvecPileAppel, message) { }

        /// <summary>Copie l'état d'un autre retour, et sa valeur s'il en porte une du même type</summary>
        protected RetourAvecErreurBase(IRetourAvecErreur retourAvecErreur) : base(retourAvecErreur)
        {
            if (retourAvecErreur is IRetourAvecErreur<T> retourType) { this.retour = retourType.Retour; }
        }

        /// <summary>Copie l'état d'un autre retour avec une nouvelle valeur</summary>
        protected RetourAvecErreurBase(T retour, IRetourAvecErreur retourAvecErreur) : base(retourAvecErreur)
        {
            this.retour = retour;
        }

        /// <summary>La valeur retournée</summary>
        public T Retour => retour;

        /// <summary>Lit la valeur; vrai seulement si l'opération a réussi</summary>
        public bool TryGetRetour(out T retour)
        {
            retour = this.retour;
            return IsOperationReussie;
        }

        /// <summary>var (retour, isOperationReussie, messageErreur, detailErreur) = ...</summary>
        public void Deconstruct(out T retour, out bool isOperationReussie, out string messageErreur, out string detailErreur)
        {
            retour = this.retour;
            isOperationReussie = IsOperationReussie;
            messageErreur = MessageErreur;
            detailErreur = DetailErreur;
        }
    }
}
