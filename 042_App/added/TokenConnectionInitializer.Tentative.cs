using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using System.Threading.Tasks;

/// <summary>
/// The ConnectCloud sign-in attempt: one at a time, which the user can cancel; a cancelled attempt ends as cancelled.
/// </summary>
internal static partial class TokenConnectionInitializer
{
    private static Task<RetourAvecErreur<TokenCData>> s_Tentative;

    private static bool s_Annulee;

    public static bool IsTentativeEnCours() => s_Tentative is { IsCompleted: false };

    /// <summary>
    /// Closes the pending attempt's connection and waits for it to end.
    /// </summary>
    public static void AttendreFinTentative()
    {
        AnnulerTentative();
        try
        {
            s_Tentative?.Wait();
        }
        catch (System.AggregateException)
        {
        }
    }

    public static async Task<RetourAvecErreur<TokenCData>> ObtenirTokenAsync()
    {
        s_Annulee = false;
        s_Tentative = ConnexionIcebergUserInconnu();
        var retour = await s_Tentative;
        return s_Annulee ? new RetourAvecErreur<TokenCData>(new RetourAvecErreur(false, true, string.Empty, null, false, null)) : retour;
    }

    public static void AnnulerTentative()
    {
        if (!IsTentativeEnCours())
        {
            return;
        }
        s_Annulee = true;
        s_ConnectConnection?.Close();
    }

    /// <summary>
    /// The editor's wait is withdrawn: the pending attempt is cancelled.
    /// </summary>
    public static void RetraitPleaseWait() => AnnulerTentative();
}
