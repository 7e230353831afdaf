namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// Persistence keys of the pivot-table properties: each is the key that the
    /// property's own ProprieteAutomatized attribute names (Cle, or CleGray for the older keys); the keys of the fixed
    /// sorts are the fixed-sort roots' own keys.
    /// </summary>
    public sealed partial class ProprieteTableauCroise
    {
        private const string PROP_CLE = "PropertyCrossedTable";
        private const string CLE_AFFICHE_LIBELLE_LIGNE = "IsShowRowLabel";
        private const string PropertyShowRowLabel = "IsAfficheLibelleLigne";
        private const string CLE_AFFICHE_LIBELLE_COLONNE = "IsShowColumnLabel";
        private const string PropertyShowColumnLabel = "IsAfficheLibelleColonne";
        private const string CLE_AFFICHE_LIBELLE_INDICATEUR = "IsShowIndicatorLabel";
        private const string PropertyShowIndicatorLabel = "IsAfficheLibelleIndicateur";
        private const string CLE_POSITION_INDICATEUR_AMONT = "IsAmountPositionIndicator";
        private const string PropertyAmountPositionIndicator = "IsPosIndicAmont";
        private const string CLE_FUSION = "IsFusion";
        private const string CLE_FIXER_FILE = "IsFixedRow";
        private const string CLE_FIXER_COLONNE = "IsFixedColumn";
        private const string PropSparklineLigne = "SparklineRow";
        private const string PropSparklineLigneGray = "SparklinePositionLigne";
        private const string PropSparklineColonne = "SparklineColumns";
        private const string PropSparklineColonneGray = "SparklinePositionColonne";
        private const string CLE_FIXER_LIGNE = TriFixerHierarchique.CLE_FIXER_LIGNE;
        private const string CLE_TRI_FIXER_COLONNE = TriFixerHierarchique.CLE_TRI_FIXER_COLONNE;
    }

    /// <summary>
    /// Persistence keys of the totals: the class's key is the Cle of its
    /// ClasseAutomatized attribute; the keys of the totals list and of the total position, per kind of total, which no
    /// attribute spells, are their own names.
    /// </summary>
    public sealed partial class ProprieteTotal
    {
        private const string PROPTOTAL_CLE = "PropertyTotal";
        private const string CLE_TOTAUX = nameof(CLE_TOTAUX);
        private const string CLE_TOTAUX_PINK = nameof(CLE_TOTAUX_PINK);
        private const string CLE_TOTAUX_EN_LIGNE = nameof(CLE_TOTAUX_EN_LIGNE);
        private const string Totaux_En_Ligne = nameof(Totaux_En_Ligne);
        private const string Totaux_En_Colonne = nameof(Totaux_En_Colonne);
        private const string Totaux_En_Colonne_Old = nameof(Totaux_En_Colonne_Old);
        private const string CLE_SOUS_TOTAUX_Ligne = nameof(CLE_SOUS_TOTAUX_Ligne);
        private const string CLE_POSITION_TOTAL_LIGNE = nameof(CLE_POSITION_TOTAL_LIGNE);
        private const string CLE_POSITION_TOTAL = nameof(CLE_POSITION_TOTAL);
        private const string CLE_POSITION_TOTAL_EN_LIGNE = nameof(CLE_POSITION_TOTAL_EN_LIGNE);
        private const string CLE_TOTAL_POSTION_Total_EN_LIGNE_gray = nameof(CLE_TOTAL_POSTION_Total_EN_LIGNE_gray);
        private const string CLE_POSTION_TOTAL_EN_COLONNE = nameof(CLE_POSTION_TOTAL_EN_COLONNE);
        private const string CLE_TOTAL_POSTION_Total_EN_COLONNE_gray = nameof(CLE_TOTAL_POSTION_Total_EN_COLONNE_gray);
        private const string CLE_SOUS_TOTAL_POSITION_Ligne = nameof(CLE_SOUS_TOTAL_POSITION_Ligne);
    }
}
