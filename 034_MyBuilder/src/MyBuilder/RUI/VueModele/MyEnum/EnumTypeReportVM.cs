namespace MyBuilder.RUI.VueModele.MyEnum
{
    /// <summary>
    /// Values are explicit and do not follow region order (Liste 28, Titre 30 sit between chart
    /// values), so when adding a member take the next free number, never renumber: stored or mapped
    /// values depend on them. Carte to Waterfall use 31 to 34, the dashboard's other chart and map kinds 35 to 48.
    /// </summary>
    public enum EnumTypeReportVM
    {
        #region ComboTableau
        /// <summary>
        /// Table Croisé
        /// </summary>
        TableauCroise = 0,
        /// <summary>
        /// Listing à partir d'une table
        /// </summary>
        Listing = 1,
        /// <summary>
        /// Cellulle non liée à une source de données. 
        /// Exemple : Date, libellé (valeur de sélection), une seule fois pas un tableau
        /// </summary>
        Cellule = 2,
        /// <summary>
        /// Cellulle liée à une source de données. 
        /// Pour sélectionner un détail parmi une liste de choix liée à une source (ComboBox).
        /// </summary>
        ListeDeroulante = 3,
        /// <summary>
        /// Cellulle non liée à une source de données. 
        /// Action en plus de Cellulle. pour sélectionner un détail parmi une liste de choix liée à un libellé (ComboBox).
        /// </summary>
        Invite = 4,
        /// <summary>
        /// Table croisée dynamique. Emballé dans le tableau donc cela a la priorité de la table (utilisation des colonnes masques (Max, Min, ...) masques).
        /// </summary>
        TableauCroiseTcd = 5,
        /// <summary>
        /// Listing tcd Emballé dans le Talbeau (On ne fait hériter de Table dans la V6)
        /// </summary>
        ListingTcd = 6,
        #endregion

        #region ComboGraphique
        /// <summary>
        /// Graphique KPI
        /// </summary>
        KPI = 7,
        /// <summary>
        /// Graphique Histogramme
        /// </summary>
        Histogramme = 8,
        /// <summary>
        /// Graphique Histogramme empilé
        /// </summary>
        HistogrammeEmpile = 9,
        /// <summary>
        /// Graphique Histogramme empilé à 100%
        /// </summary>
        HistogrammeEmpile100 = 10,
        /// <summary>
        /// Graphique Barre
        /// </summary>
        Barre = 11,
        /// <summary>
        /// Graphique Barre empilé
        /// </summary>
        BarreEmpile = 12,
        /// <summary>
        /// Graphique Barre empilé à 100%
        /// </summary>
        BarreEmpile100 = 13,
        /// <summary>
        /// Graphique Courbe
        /// </summary>
        Courbe = 14,
        /// <summary>
        /// Graphique Courbe empilé
        /// </summary>
        CourbeEmpile = 15,
        /// <summary>
        /// Graphique Courbe empilé à 100%
        /// </summary>
        CourbeEmpile100 = 16,
        /// <summary>
        /// Graphique Aire
        /// </summary>
        Aire = 17,
        /// <summary>
        /// Graphique Aire empilé
        /// </summary>
        AireEmpile = 18,
        /// <summary>
        /// Graphique Aire empilé à 100%
        /// </summary>
        AireEmpile100 = 19,
        /// <summary>
        /// Graphique Combiné
        /// </summary>
        GraphiqueCombine = 20,
        /// <summary>
        /// Graphique Combiné empilé
        /// </summary>
        GraphiqueCombineEmpile = 21,
        /// <summary>
        /// Graphique Combiné empilé à 100%
        /// </summary>
        GraphiqueCombineEmpile100 = 22,
        /// <summary>
        /// Graphique Radar
        /// </summary>
        Radar = 23,
        /// <summary>
        /// Graphique Pyramide
        /// </summary>
        Pyramide = 24,
        /// <summary>
        /// Graphique Camembert
        /// </summary>
        Camembert = 25,
        /// <summary>
        /// Graphique Anneau
        /// </summary>
        Anneau = 26,
        /// <summary>
        /// Graphique Compartimente
        /// </summary>
        Compartimente = 27,
        /// <summary>
        /// Carte
        /// </summary>
        Carte = 31,
        /// <summary>
        /// Bubble map
        /// </summary>
        Bulle = 32,
        /// <summary>
        /// Point map
        /// </summary>
        Point = 33,
        /// <summary>
        /// Graphique Waterfall
        /// </summary>
        Waterfall = 34,
        // The chart and map kinds that a dashboard report's type change names and that no designer list offers.
        Graphe = 35,
        GrapheDot = 36,
        GrapheDot3D = 37,
        GrapheEntonnoirHorizontal = 38,
        Graphe3DCamemberte = 39,
        GrapheHeatMap = 40,
        GrapheCourbeSecondaire = 41,
        GrapheCourbeTertiaire = 42,
        Scatter = 43,
        BulleCenter = 44,
        Funnel3D = 45,
        Leaflet = 46,
        Ol = 47,
        Mapbox = 48,
        /// <summary>
        /// Graphique Combiné en aires (tableau de bord)
        /// </summary>
        GraphiqueCombinedAire = 49,
        #endregion

        #region
        /// <summary>
        /// Liste Déroulante 
        /// </summary>
        Liste = 28,
        #endregion

        #region ComboDonnees
        /// <summary>
        /// Cellule de Saisie. Visualisation sous le template dans le ruban.
        /// </summary>
        SaisieLibre = 29,
        #endregion

        #region ComboSection
        /// <summary>
        /// Titre de section
        /// </summary>
        Titre = 30
        #endregion
    }
}
