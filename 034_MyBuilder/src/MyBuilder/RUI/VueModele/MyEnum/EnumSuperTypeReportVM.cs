namespace MyBuilder.RUI.VueModele.MyEnum
{
    /// <summary>
    /// Permet de gérer de choix de l'onglet de base et de celui par défaut pour ce sytème
    /// </summary>
    public enum EnumSuperTypeReportVM
    {
        #region ComboGraphique
        /// <summary>
        /// Graphiques KPI
        /// </summary>
        KPI = 0,
        /// <summary>
        /// Graphiques ayant des histogrammes
        /// </summary>
        Histogrammes = 1,
        /// <summary>
        /// Graphiques ayant des aires ou des courbes
        /// </summary>
        AiresCourbes = 2,
        /// <summary>
        /// Graphiques combinés (histogrammes, aires)
        /// </summary>
        GraphiquesCombines = 3,
        /// <summary>
        /// Graphiques 
        /// </summary>
        Camemberts = 4,
        /// <summary>
        /// Graphiques 
        /// </summary>
        Radars = 13,
        /// <summary>
        /// Graphiques 
        /// </summary>
        Pyramides = 15,
        /// <summary>
        /// Graphiques 
        /// </summary>
        Compartimentes = 14,
        /// <summary>
        /// Graphiques  géolocalisés
        /// </summary>
        Carte = 16,
        /// <summary>
        /// Graphiques  géolocalisés
        /// </summary>
        Points = 17,
        /// <summary>
        /// Graphiques 
        /// </summary>
        Waterfall = 18,
        #endregion

        #region ComboTableau
        /// <summary>
        /// Listings 
        /// </summary>
        Listing = 5,
        /// <summary>
        /// Listing tcd Emballé dans le Talbeau (On ne fait hériter de Table dans la V6)
        /// </summary>
        ListingTcd = 6,
        /// <summary>
        /// Talbeaux croisés
        /// </summary>
        TableauCroise = 7,
        /// <summary>
        /// Talbeaux croisés dynamique
        /// </summary>
        TableauCroiseTcd = 8,
        #endregion

        #region ComboDonnees
        /// <summary>
        /// Cellule
        /// </summary>
        Cellule = 9,
        /// <summary>
        /// Liste de choix
        /// </summary>
        ListeDeroulante = 10,
        /// <summary>
        /// Paramètres
        /// </summary>
        Invite = 11,
        /// <summary>
        /// Paramètres
        /// </summary>
        SaisieLibre = 12,
        #endregion
    }
}
