namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Used by 065 ConverterKernelHelper: the complementary audit parameters of
    /// one execution, at most one per kind of origin.
    /// </summary>
    public sealed partial class AuditParametres
    {
        private AuditParametres(AuditParametresClasseur? classeur, AuditParametresDashBoard? dashboard, AuditParametresDashBoardOnglet? dashboardOnglet, AuditParametresProgrammation? programmation, AuditParametresDiffusion? diffusion)
        {
            Classeur        = classeur;
            Dashboard       = dashboard;
            DashboardOnglet = dashboardOnglet;
            Programmation   = programmation;
            Diffusion       = diffusion;
        }

        public AuditParametresClasseur? Classeur { get; }

        public AuditParametresDashBoard? Dashboard { get; }

        public AuditParametresDashBoardOnglet? DashboardOnglet { get; }

        public AuditParametresProgrammation? Programmation { get; }

        public AuditParametresDiffusion? Diffusion { get; }

        public static AuditParametres GetAuditParametreReportBuilder(string classeurNom, string classeurChemin, string celluleAdresseAbsolue)
            => new AuditParametres(new AuditParametresClasseur(classeurNom, classeurChemin, celluleAdresseAbsolue), null, null, null, null);

        public static AuditParametres GetAuditParametresPourProto(AuditParametresClasseur? classeur, AuditParametresDashBoard? dashboard, AuditParametresDashBoardOnglet? dashboardOnglet, AuditParametresProgrammation? programmation, AuditParametresDiffusion? diffusion)
        {
            return new AuditParametres(classeur, dashboard, dashboardOnglet, programmation, diffusion);
        }
    }
}
