namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        /// <summary>
        /// Lus par leur nom dans les ressources de traduction (appelés par le lecteur de fichiers texte de MyKernel.BI,
        /// TraitementTexte) : le séparateur d'une liste de fichiers, un séparateur vide, une ligne sans caractère libre
        /// pour remplacer l'échappement.
        /// </summary>
        public static string rs_VirgulePourSpysedEspace => GetRessource(nameof(rs_VirgulePourSpysedEspace), ResourceStrings.Cult());
        public static string rs_SplitFichierPlatCaractereNull => GetRessource(nameof(rs_SplitFichierPlatCaractereNull), ResourceStrings.Cult());
        public static string rs_NettoyageFichierMemeAucuneLettreLibreCommeCaractereSpecial => GetRessource(nameof(rs_NettoyageFichierMemeAucuneLettreLibreCommeCaractereSpecial), ResourceStrings.Cult());
    }
}
