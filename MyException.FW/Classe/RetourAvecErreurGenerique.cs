using System.Diagnostics;
using System.Runtime.Serialization;
using MyException.FW.Interface;

namespace MyException.FW.Classe
{
    /// <summary>Retour d'une opération portant une valeur</summary>
    /// <typeparam name="T">Type retourné</typeparam>
    [DebuggerDisplay("Reussie = {IsOperationReussie}, T = {Retour}")]
    [DataContract(Name = "ReturnWithErrorOf{0}", Namespace = "TelbeZa.DataContract")]
    public partial class RetourAvecErreur<T> : RetourAvecErreurBase<T>
    {
        /// <summary>Opération réussie avec sa valeur (ce constructeur l'emporte aussi pour T = string)</summary>
        public RetourAvecErreur(T retour) : base(retour) { }

        public RetourAvecErreur(T retour, bool isOperationReussie, string messageErreur = null, string detailErreur = null, bool isAvecPileAppel = false, string pileAppel = null)
            : base(retour, isOperationReussie, false, messageErreur, detailErreur, isAvecPileAppel, pileAppel) { }

        public RetourAvecErreur(T retour, bool isOperationReussie, bool isAnnuled, string messageErreur = null, string detailErreur = null, bool isAvecPileAppel = false, string pileAppel = null)
            : base(retour, isOperationReussie, isAnnuled, messageErreur, detailErreur, isAvecPileAppel, pileAppel) { }

        /// <summary>Erreur sans valeur</summary>
        public RetourAvecErreur(string messageErreur, string detailErreur = null, MyExceptionCode.EnumCode code = MyExceptionCode.EnumCode.Inconnu) : base(messageErreur, detailErreur) { Code = code; }

        /// <summary>Code de l'erreur</summary>
        public MyExceptionCode.EnumCode Code { get; }

        /// <summary>Erreur venant d'une exception, sans valeur</summary>
        public RetourAvecErreur(Exception e, bool isAvecPileAppel = false, string message = null) : base(e, isAvecPileAppel, message) { }

        /// <summary>Copie l'état d'un autre retour (et sa valeur s'il porte le même type)</summary>
        public RetourAvecErreur(IRetourAvecErreur retourAvecErreur) : base(retourAvecErreur) { }

        /// <summary>Une valeur avec l'état d'un autre retour</summary>
        public RetourAvecErreur(T retour, IRetourAvecErreur retourAvecErreur) : base(retour, retourAvecErreur) { }

        /// <summary>Une valeur seule vaut opération réussie</summary>
        public static implicit operator RetourAvecErreur<T>(T retour) => new RetourAvecErreur<T>(retour);
    }
}
