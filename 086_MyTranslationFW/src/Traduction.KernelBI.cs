namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        /// <summary>
        /// Lu par son nom dans les ressources de traduction (appelé par MyKernel.BI).
        /// </summary>
        public static string PersistanceProjetBase_MsgCfgNonReconnue => GetRessource(nameof(PersistanceProjetBase_MsgCfgNonReconnue), string.Empty);

        /// <summary>
        /// Lu par son nom dans les ressources de traduction (appelé par MyKernel.BI).
        /// </summary>
        public static string ms_ErreurCopieProjetDifferent => GetRessource(nameof(ms_ErreurCopieProjetDifferent), string.Empty);

        /// <summary>
        /// Lu par son nom dans les ressources de traduction (appelé par MyKernel.BI).
        /// </summary>
        public static string rs_Center => GetRessource(nameof(rs_Center), string.Empty);

        /// <summary>
        /// Lu par son nom dans les ressources de traduction (appelé par ServerIdentity).
        /// </summary>
        public static string rs_XNestPasRenseigneServeur => GetRessource(nameof(rs_XNestPasRenseigneServeur), string.Empty);

        /// <summary>
        /// Lu par son nom dans les ressources de traduction (appelé par MyKernel.BI).
        /// </summary>
        public static string rs_CleServeurSecondaire => GetRessource(nameof(rs_CleServeurSecondaire), string.Empty);

        /// <summary>
        /// Lu par son nom dans les ressources de traduction (appelé par MyKernel.BI).
        /// </summary>
        public static string rs_Date_Et_Heure => GetRessource(nameof(rs_Date_Et_Heure), string.Empty);

        /// <summary>
        /// Lu par son nom dans les ressources de traduction (appelé par MyKernel.BI).
        /// </summary>
        public static string rs_ImpossibleDeCopierLElementDeTypeDifferent => GetRessource(nameof(rs_ImpossibleDeCopierLElementDeTypeDifferent), string.Empty);

        /// <summary>
        /// Lu par son nom dans les ressources de traduction (appelé par MyKernel.BI).
        /// </summary>
        public static string rs_ImpossibleDeCopierLElementDeTypeDifferent2 => GetRessource(nameof(rs_ImpossibleDeCopierLElementDeTypeDifferent2), string.Empty);

        /// <summary>
        /// Lu par son nom dans les ressources de traduction (appelé par MyKernel.BI).
        /// </summary>
        public static string rs_XML => GetRessource(nameof(rs_XML), string.Empty);

        /// <summary>
        /// Lu par son nom dans les ressources de traduction (appelé par MyKernel.BI).
        /// </summary>
        public static string rs_Zone => GetRessource(nameof(rs_Zone), string.Empty);

        /// <summary>
        /// Lu par son nom dans les ressources de traduction (appelé par MyKernel.BI).
        /// </summary>
        public static string rs_CibleEst => GetRessource(nameof(rs_CibleEst), string.Empty);
    }
}
