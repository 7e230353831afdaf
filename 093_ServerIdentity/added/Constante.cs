namespace ServerIdentity
{
    /// <summary>
    /// Setting, TempData and page names of the sign-in pages. Texts that are in no part take the name of their constant.
    /// </summary>
    public static class Constante
    {
        /// <summary>Setting that, when true, sends the user to the account choice instead of the password page.</summary>
        public const string AUTORISER_MODE_DEBUG_LICENCE_CENTER = nameof(AUTORISER_MODE_DEBUG_LICENCE_CENTER);

        /// <summary>TempData key: the sign-in page only offers the account choice.</summary>
        public const string LOGIN_SELECTION_SEULEMENT = nameof(LOGIN_SELECTION_SEULEMENT);

        /// <summary>The site's root, where a sign-in without return address ends.</summary>
        public const string INDEX = "/";

        /// <summary>Marker of a preview's return address.</summary>
        public const string CARACTERE_PROGRESSIF_DOUBLE = nameof(CARACTERE_PROGRESSIF_DOUBLE);

        /// <summary>The loading page that sends a native client on (Views/Shared/RedirectAuthentification).</summary>
        public const string PARAMETRE_HEADER_PAGE_LOAD = "RedirectAuthentification";

        public const string ESPACE = " ";
    }
}
