namespace MyPage.RUI.VueModele;

internal static class ProprieteGraphiqueCenterVMCourbes
{
    /// <summary>A combined chart whose lines stand on their own secondary axis must show at least one line.</summary>
    internal static bool CourbeAuMoins1CourbeDoitEtreAffiche(this ProprieteGraphiqueCenterVM propriete) => propriete.GetGraphiqueCombinedCourbeAxeSecondaire();
}
