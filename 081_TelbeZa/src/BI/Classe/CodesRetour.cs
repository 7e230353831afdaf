namespace TelbeZa
{
    // The commands' exit codes under the names their files use; each stands for one of CustomExitCode's
    // three codes: success, sign-in error, any other error.

    internal enum EnumExitCode
    {
        OK = BI.Classe.CustomExitCode.SUCCES,
        BadLoginOrPwd = BI.Classe.CustomExitCode.ERREUR_AUTHENTIFICATION,
        Exception = BI.Classe.CustomExitCode.ERREUR_IMPREVUE,
    }

    internal enum ECodeRetour
    {
        OK = BI.Classe.CustomExitCode.SUCCES,
        ConnexionImpossible = BI.Classe.CustomExitCode.ERREUR_AUTHENTIFICATION,
        ErreurDeTraitement = BI.Classe.CustomExitCode.ERREUR_IMPREVUE,
    }

    internal enum EExitCode
    {
        Succes = BI.Classe.CustomExitCode.SUCCES,
        ConnexionSerialisation = BI.Classe.CustomExitCode.ERREUR_AUTHENTIFICATION,
        Operation = BI.Classe.CustomExitCode.ERREUR_IMPREVUE,
    }

    internal enum EnumCodeRetourCommand
    {
        Success = BI.Classe.CustomExitCode.SUCCES,
        ErreurAuth = BI.Classe.CustomExitCode.ERREUR_AUTHENTIFICATION,
        ErreurAvecMessage = BI.Classe.CustomExitCode.ERREUR_IMPREVUE,
    }

    internal static class Constantes
    {
        public const int CODE_RETOUR_REQUERT_AUTH = BI.Classe.CustomExitCode.ERREUR_AUTHENTIFICATION;
        public const int CODE_RETOUR_ERREUR = BI.Classe.CustomExitCode.ERREUR_IMPREVUE;
    }

    internal static class TelbeZaConstante
    {
        internal static class CodeErreur
        {
            public const int SUCCES = BI.Classe.CustomExitCode.SUCCES;
            public const int SERVER_CHANGEONGLET_ERREUR = BI.Classe.CustomExitCode.ERREUR_AUTHENTIFICATION;
            public const int GENERIQUE = BI.Classe.CustomExitCode.ERREUR_IMPREVUE;
        }
    }
}
