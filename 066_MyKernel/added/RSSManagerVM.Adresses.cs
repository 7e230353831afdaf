namespace MyKernel.RUI.Commun
{
    public sealed partial class RSSManagerVM
    {
        // The feed's and the site's addresses are in no part: they stay empty, so the download
        // fails and the panel shows its fallback text, with no link to open.
        private const string _Url_Reseau = "";
        private const string _Url_Francais = "";
        private const string _Url_English = "";
        private const string _Url_Freemium = "";
        private const string _Url_Professionnel = "";
        private const string _Lien_Parameter = "";
        private const string Lien_MyConnect = "";

        // Group "COURRIEL", key "EMA": where the sign-in saves the user's e-mail (ServiceAuthentificationClient).
        private const string ConfigProp_Email = "EMA";
    }
}
