namespace MyBuilder.BI.BI.Classe.Constantes
{
    internal static class StringConstante
    {
        internal const string Provider = nameof(Provider);
        internal const string Connexion = nameof(Connexion);
        internal const string Configuration = nameof(Configuration);
        internal const string TypeAcces = nameof(TypeAcces);
        internal const string TypeStructure = nameof(TypeStructure);
        internal const string ProjetNomConnexion = nameof(ProjetNomConnexion);
        internal const string Acces = nameof(Acces);
        internal const string ProjetCheminFichierSource = nameof(ProjetCheminFichierSource);
    }
}
