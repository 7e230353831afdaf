namespace MyBuilder.RUI.VueModele.Interface
{
    /// <summary>
    /// Permet de donner l'accès aux propriétés des propriétés pour les graphiques ou les jauges
    /// Graphiques ou jauges en mode propriété ou modèle, cette interface peut être utilisée à plusieurs endroits
    /// </summary>
    public interface IOwnerGraphiqueVM
    {
        /// <summary>
        /// Dans le cas d'un graphique, retourne les informations du graphique 
        /// Sinon Null. Un seul des 2 est rempli null et l'autre non null
        /// </summary>
        ProprieteGraphiqueDC ProprieteGraphique { get; }

        /// <summary>
        /// Dans le cas d'une jauge, retourne les informations di la jauge 
        /// Sinon Null. Un seul des 2 est rempli null et l'autre non null
        /// </summary>
        ProprieteJaugeDC ProprieteJauge { get; }
    }
}
