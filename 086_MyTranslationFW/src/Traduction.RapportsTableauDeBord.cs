namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        /// <summary>
        /// Lus par leur nom (appelés par les rapports d'un tableau de bord de MyPage : le libellé d'un palier de l'échelle de
        /// couleurs d'une carte, les questions posées quand un changement de type vide les champs, le préfixe d'un indicateur,
        /// la règle des champs d'un waterfall).
        /// </summary>
        public static string rs_Palier => GetRessource(nameof(rs_Palier), ResourceStrings.Cult());
        public static string rs_PrefixeIndicateur => GetRessource(nameof(rs_PrefixeIndicateur), ResourceStrings.Cult());
        public static string rs_VVRemplacerChampCarteCellule => GetRessource(nameof(rs_VVRemplacerChampCarteCellule), ResourceStrings.Cult());
        public static string rs_VVRemplacerChampCarteGraphique => GetRessource(nameof(rs_VVRemplacerChampCarteGraphique), ResourceStrings.Cult());
        public static string rs_VVRemplacerChampCarteKPI => GetRessource(nameof(rs_VVRemplacerChampCarteKPI), ResourceStrings.Cult());
        public static string rs_VVRemplacerChampCarteListing => GetRessource(nameof(rs_VVRemplacerChampCarteListing), ResourceStrings.Cult());
        public static string rs_VVRemplacerChampCarteTableauCroised => GetRessource(nameof(rs_VVRemplacerChampCarteTableauCroised), ResourceStrings.Cult());
        public static string rs_VVRemplacerChampCarteWaterfall => GetRessource(nameof(rs_VVRemplacerChampCarteWaterfall), ResourceStrings.Cult());
        public static string rs_VVRemplacerChampGraphiqueCellule => GetRessource(nameof(rs_VVRemplacerChampGraphiqueCellule), ResourceStrings.Cult());
        public static string rs_VVRemplacerChampGraphiqueListing => GetRessource(nameof(rs_VVRemplacerChampGraphiqueListing), ResourceStrings.Cult());
        public static string rs_VVRemplacerChampGraphiqueTableau => GetRessource(nameof(rs_VVRemplacerChampGraphiqueTableau), ResourceStrings.Cult());
        public static string rs_VVRemplacerChampGraphiqueWaterfall => GetRessource(nameof(rs_VVRemplacerChampGraphiqueWaterfall), ResourceStrings.Cult());
        public static string rs_VVRemplacerChampGraphiqueX => GetRessource(nameof(rs_VVRemplacerChampGraphiqueX), ResourceStrings.Cult());
        public static string rs_VVRemplacerChampGraphiqueXCarte => GetRessource(nameof(rs_VVRemplacerChampGraphiqueXCarte), ResourceStrings.Cult());
        public static string rs_VVRemplacerChampXCarte => GetRessource(nameof(rs_VVRemplacerChampXCarte), ResourceStrings.Cult());
        public static string rs_VVRemplacerChampXCellule => GetRessource(nameof(rs_VVRemplacerChampXCellule), ResourceStrings.Cult());
        public static string rs_VVRemplacerChampXGraphique => GetRessource(nameof(rs_VVRemplacerChampXGraphique), ResourceStrings.Cult());
        public static string rs_WaterfallDoitContenirChampLigneActifVisible => GetRessource(nameof(rs_WaterfallDoitContenirChampLigneActifVisible), ResourceStrings.Cult());
    }
}
