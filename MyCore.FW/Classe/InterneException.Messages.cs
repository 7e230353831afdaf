namespace MyCore.FW.Classe
{
    public partial class InterneException
    {
        /// <summary>
        ///     Messages des incohérences internes que les clients gRPC signalent.
        /// </summary>
        public static class Erreurs
        {
            /// <summary>
            ///     Réponse dont le type de retour (cas du oneof) n'est pas connu du client.
            /// </summary>
            public const string TypeRetourInconnu = "Type de retour inconnu";
        }
    }
}
