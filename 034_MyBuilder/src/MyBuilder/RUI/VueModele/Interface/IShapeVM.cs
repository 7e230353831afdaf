namespace MyBuilder.RUI.VueModele.Interface
{
    /// <summary>
    /// Interface pour la recherche du fichier de la shape sélectionnée
    /// </summary>
    public interface IShapeVM
    {
        /// <summary>
        /// Renvoi le chemin du classeur sélectionné
        /// </summary>
        string PathClasseurComplet { get; }
    }
}
