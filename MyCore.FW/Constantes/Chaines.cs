namespace MyCore.FW.Constantes
{
    /// <summary>
    /// Textes fixes partagés par les clients gRPC
    /// </summary>
    public static class Chaines
    {
        /// <summary>
        /// Réponse gRPC dont le oneof n'est pas rempli (le même texte que les clients de 048)
        /// </summary>
        public const string GRPC_RESULTAT_NON_INITIALISE = "Grpc a retourné un retourCase vide.";
    }
}
