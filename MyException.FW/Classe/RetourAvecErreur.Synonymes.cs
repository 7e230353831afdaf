namespace MyException.FW.Classe
{
    // Autres noms sous lesquels les appelants (082_RPC, 063 Calculateur) lisent l'état d'un retour.
    public abstract partial class RetourAvecErreurBase
    {
        /// <summary>L'opération a-t-elle échoué?</summary>
        public bool YaEuErreur => !IsOperationReussie;

        /// <summary>L'opération a-t-elle échoué?</summary>
        public bool IsOperationEchec => !IsOperationReussie;

        /// <summary>L'opération a-t-elle échoué?</summary>
        public bool IsOperationEnEchec => !IsOperationReussie;

        /// <summary>L'opération a-t-elle réussi? (057 SQLiteLicenceHelper)</summary>
        public bool Succes => IsOperationReussie;

        /// <summary>L'opération a-t-elle échoué? (024 EngineController)</summary>
        public bool AUnAttributNonNul => !IsOperationReussie;

        /// <summary>Le message d'erreur (057 SQLiteLicenceHelper)</summary>
        public string MessageException => MessageErreur;
    }

    public abstract partial class RetourAvecErreurBase<T>
    {
        /// <summary>La valeur retournée</summary>
        public T Resultat => Retour;

        /// <summary>La valeur retournée, ou la valeur par défaut si l'opération a échoué (057 Serialisation)</summary>
        public T RetourOrDefault => IsOperationReussie ? Retour : default;

        /// <summary>La valeur retournée, ou la valeur par défaut si l'opération a échoué (057 Serialisation)</summary>
        public T EstOperationReussieOrDefault() => RetourOrDefault;
    }

    public partial class RetourAvecListErreur
    {
        /// <summary>Aucune erreur?</summary>
        public bool IsOK => IsOperationReussie;
    }
}
