namespace MyIdentityProvider.Abstraction.MyEnum
{
    /// <summary>
    /// Enum permettant de savoir l'etat d'un node pour avoir le cache chargé
    /// </summary>
    public enum EnumEtatCacheIdentityProvider
    {
        /// <summary>
        /// Le cache n'est pas encore en cours de chargement
        /// </summary>
        NonCharge,

        /// <summary>
        /// Le cache est en cours de chargement (informer la note que le cache n'est pas valide à l'utilisateur, au changement de node)
        /// </summary>
        EnCoursDeChargement,

        /// <summary>
        /// Le cache est chargé (informer la node du chargement du cache)
        /// </summary>
        Charge,

        /// <summary>
        /// Le cache est en erreur suite à un premier chargement en échec
        /// (informer la note que le cache n'est pas valide à l'utilisateur, au changement de node)
        /// </summary>
        EnErreur
    }
}
