namespace MyException.FW.Interface
{
    /// <summary>Retour d'une opération qui peut réussir ou rencontrer une erreur</summary>
    public interface IRetourAvecErreur
    {
        /// <summary>L'opération s'est-elle déroulée avec succès?</summary>
        bool IsOperationReussie { get; }

        /// <summary>L'opération a-t-elle été annulée?</summary>
        bool IsAnnuled { get; }

        /// <summary>L'éventuel message accompagnant</summary>
        string MessageErreur { get; }

        /// <summary>Un éventuel détail apportant plus d'information à propos de l'erreur</summary>
        string DetailErreur { get; }

        /// <summary>L'erreur a-t-elle été causée par une exception (avec pile d'appel)?</summary>
        bool IsException { get; }

        /// <summary>Une éventuelle pile d'appel</summary>
        string PileAppel { get; }
    }

    /// <summary>Retour d'une opération portant une valeur</summary>
    public interface IRetourAvecErreur<out T> : IRetourAvecErreur
    {
        /// <summary>La valeur retournée</summary>
        T Retour { get; }

        /// <summary>La pile d'appel est-elle portée par le retour?</summary>
        bool IsAvecPileAppel => IsException;
    }
}
