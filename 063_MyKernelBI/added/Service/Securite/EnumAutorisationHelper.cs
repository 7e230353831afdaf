namespace MyKernel.BI.Securite.Enum
{
    public static partial class EnumAutorisationHelper
    {
        /// <summary>
        /// Vrai pour une autorisation en lecture seule (consommation).
        /// </summary>
        public static bool JeSuisEnLecture(this EnumAutorisation autorisation) => autorisation == EnumAutorisation.AutorisedConsommation;

        /// <summary>
        /// The next value when a cell of the authorisation grid is clicked (ElementAvecAutorisationsBaseVM, 066):
        /// nothing set, then granted, then forbidden, then nothing set again.
        /// </summary>
        public static EnumAutorisation GetAutorisationSuivanteLight(EnumAutorisation autorisation) => autorisation switch
        {
            EnumAutorisation.Autorised or EnumAutorisation.Uninitialized => EnumAutorisation.Interdit,
            EnumAutorisation.Interdit => EnumAutorisation.RienFaire,
            _ => EnumAutorisation.Autorised
        };
    }
}
