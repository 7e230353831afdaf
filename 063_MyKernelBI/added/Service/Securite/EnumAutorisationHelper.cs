namespace MyKernel.BI.Securite.Enum
{
    public static class EnumAutorisationHelper
    {
        /// <summary>
        /// Vrai pour une autorisation en lecture seule (consommation).
        /// </summary>
        public static bool JeSuisEnLecture(this EnumAutorisation autorisation) => autorisation == EnumAutorisation.AutorisedConsommation;
    }
}
