using MyException.FW.Classe;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Ce que les lecteurs de fichiers (TraitementTexte, TraitementXMLJson) demandent à leur structure.
    /// </summary>
    public abstract partial class StructureFichierBase
    {
        /// <summary>
        /// Les colonnes du fichier sont-elles nommées par une ligne d'en-tête (les clés d'un XML/JSON le sont toujours) ;
        /// sinon le lecteur cherche le nom de chaque champ dans les valeurs de la ligne.
        /// </summary>
        internal virtual bool IsLigneEntete => true;

        /// <summary>
        /// Les structures ne nomment aucun fichier : c'est le récupérateur qui rend en erreur un fichier absent, sur son
        /// flux ; il n'y a rien à vérifier ici.
        /// </summary>
        internal virtual RetourAvecErreur VerifierPresenceFichiers() => RetourAvecErreur.OperationReussie;

        /// <summary>
        /// La validation de la structure avant toute lecture (IsValide).
        /// </summary>
        internal RetourAvecErreur ValiderChampsEtSyntaxeVariables() => IsValide();
    }
}
