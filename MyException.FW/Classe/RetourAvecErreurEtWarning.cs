using System.Runtime.Serialization;
using MyException.FW.Interface;

namespace MyException.FW.Classe
{
    /// <summary>
    /// Retour dont le résultat distingue l'erreur de l'avertissement: un avertissement ou une information
    /// laisse l'opération réussie tout en portant un message
    /// </summary>
    [DataContract(Name = "ReturnWithErrorAndWarning", Namespace = "TelbeZa.DataContract")]
    public partial class RetourAvecErreurEtWarning : IRetourAvecErreur
    {
        /// <summary>Instance de retour spécifiant que l'opération s'est déroulée avec succès</summary>
        public static readonly RetourAvecErreurEtWarning OperationReussie = new RetourAvecErreurEtWarning(EnumRetour.OperationReussie, null, null);

        private static readonly EnumRetour[] ResultatsReussis =
        {
            EnumRetour.Ok, EnumRetour.Succes, EnumRetour.Reussite, EnumRetour.OperationReussie, EnumRetour.OperationReussieAvecMessageImportant,
            EnumRetour.OperationOkAvecWarning, EnumRetour.Information, EnumRetour.Warning, EnumRetour.WarningOuInfo, EnumRetour.Avertissement, EnumRetour.Attention,
        };

        [DataMember(Name = "IsCancelled")]
        private readonly bool isAnnuled;

        [DataMember(Name = "IsException")]
        private readonly bool isException;

        [DataMember(Name = "StackTrace")]
        private readonly string pileAppel;

        public RetourAvecErreurEtWarning() { }

        public RetourAvecErreurEtWarning(EnumRetour resultat, string message, string detail = null)
        {
            Resultat = resultat;
            Message = message;
            Detail = detail;
        }

        /// <summary>Reprend un autre retour: réussi devient OperationReussie, échoué devient Erreur</summary>
        public RetourAvecErreurEtWarning(IRetourAvecErreur retourAvecErreur)
            : this(retourAvecErreur is RetourAvecErreurEtWarning retourAvecWarning
                    ? retourAvecWarning.Resultat
                    : retourAvecErreur.IsOperationReussie ? EnumRetour.OperationReussie : EnumRetour.Erreur,
                retourAvecErreur.MessageErreur, retourAvecErreur.DetailErreur)
        {
            this.isAnnuled = retourAvecErreur.IsAnnuled;
            this.isException = retourAvecErreur.IsException;
            this.pileAppel = retourAvecErreur.PileAppel;
        }

        /// <summary>Nature du résultat</summary>
        [DataMember(Name = "Result")]
        public EnumRetour Resultat { get; set; }

        /// <summary>Message d'erreur ou d'avertissement</summary>
        [DataMember(Name = "Message")]
        public string Message { get; set; }

        /// <summary>Détail du message</summary>
        [DataMember(Name = "Detail")]
        public string Detail { get; set; }

        /// <summary>Autre nom du détail</summary>
        public string Description { get => Detail; set => Detail = value; }

        /// <summary>Réussi pour un succès, une information ou un avertissement</summary>
        public bool IsOperationReussie => Array.IndexOf(ResultatsReussis, Resultat) >= 0;

        /// <summary>Réussi mais avec un message à montrer</summary>
        public bool IsWarning => IsOperationReussie && !string.IsNullOrEmpty(Message);

        public bool IsAnnuled => isAnnuled;

        public string MessageErreur => Message;

        public string DetailErreur => Detail;

        public bool IsException => isException;

        public string PileAppel => pileAppel;
    }

    /// <summary>Retour avec erreur et avertissement portant une valeur</summary>
    [DataContract(Name = "ReturnWithErrorAndWarningOf{0}", Namespace = "TelbeZa.DataContract")]
    public partial class RetourAvecErreurEtWarning<T> : RetourAvecErreurEtWarning, IRetourAvecErreur<T>
    {
        [DataMember(Name = "Return")]
        private readonly T retour;

        /// <summary>Opération réussie avec sa valeur</summary>
        public RetourAvecErreurEtWarning(T retour) : base(EnumRetour.OperationReussie, null, null)
        {
            this.retour = retour;
        }

        public RetourAvecErreurEtWarning(T retour, EnumRetour resultat, string message, string detail = null) : base(resultat, message, detail)
        {
            this.retour = retour;
        }

        /// <summary>Reprend l'état d'un autre retour (et sa valeur s'il porte le même type)</summary>
        public RetourAvecErreurEtWarning(IRetourAvecErreur retourAvecErreur) : base(retourAvecErreur)
        {
            if (retourAvecErreur is IRetourAvecErreur<T> retourType) { this.retour = retourType.Retour; }
        }

        public T Retour => retour;

        public bool IsAvecPileAppel => IsException;
    }

    /// <summary>Fabrique des retours avec erreur et avertissement</summary>
    public static partial class RetourAvecErreurEtWarningHelper
    {
        /// <summary>Opération réussie avec sa valeur</summary>
        public static RetourAvecErreurEtWarning<T> Create<T>(T retour) => new RetourAvecErreurEtWarning<T>(retour);
    }
}
