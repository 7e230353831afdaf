using MyCore.FW.Classe;

namespace MyCore.FW.Helper
{
    /// <summary>
    /// Used by 083 ServiceConsoleGRPC (through `using static`): the message of the
    /// internal error raised when a reply carries neither a value nor an error.
    /// </summary>
    public static partial class ProfilHelper
    {
        public const string MessageErreurInterne = InterneException.EXCEPTIONINTERNE;
    }
}
