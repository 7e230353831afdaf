/*
 * A palette of WPF brushes and colors shared by the view layer. Every field is static readonly and
 * is set once by the static initializer, which runs the initializers in textual order. Several
 * fields read earlier ones: White, each Principal brush built from its Color field, and the two
 * arrays near the end. Those fields must stay below what they reference. BlancPur and White hold
 * the frozen Brushes.White. Every other brush is made with new and never frozen here, so one
 * mutable instance is shared by every user and should be treated as read-only.
 */
using System.Windows.Media;

namespace GalroVik.RUI.Vue.Resources
{
    public static class Couleurs
    {
        /// <summary>
        /// The grays run from near-white Gris1 (246,247,248) down to Gris5 (54,60,79), and Gris51
        /// is a shade darker still. FromRgb makes each of them fully opaque.
        /// </summary>
        public static readonly SolidColorBrush Gris1 = new(Color.FromRgb(246, 247, 248));
        public static readonly SolidColorBrush Gris2 = new(Color.FromRgb(237, 239, 242));
        public static readonly SolidColorBrush Gris3 = new(Color.FromRgb(191, 199, 209));
        public static readonly SolidColorBrush Gris4 = new(Color.FromRgb(123, 138, 160));
        public static readonly SolidColorBrush Gris5 = new(Color.FromRgb(54, 60, 79));
        public static readonly SolidColorBrush Gris51 = new(Color.FromRgb(46, 51, 67));
        public static readonly SolidColorBrush Bleu = new(Color.FromRgb(39, 52, 139));
        public static readonly SolidColorBrush BleuProfond = new(Color.FromRgb(14, 18, 61));

        /// <summary>
        /// Brushes.White is a frozen framework brush, so changing its Color through this field
        /// throws instead of recoloring it.
        /// </summary>
        public static readonly SolidColorBrush BlancPur = Brushes.White;
        /// <summary>
        /// This is the same object as BlancPur, not a copy. It must stay below BlancPur: placed
        /// above, it would read that field before assignment and stay null.
        /// </summary>
        public static readonly SolidColorBrush White = BlancPur;

        /// <summary>
        /// Colors.Transparent has alpha 0, so nothing is painted. As a non-null brush it still
        /// keeps an element hit-testable, where a null background would not.
        /// </summary>
        public static readonly SolidColorBrush Transparent = new(Colors.Transparent);
        /// <summary>
        /// Alpha 25 out of 255 is about 9.8%, which is the 10 in the name. The RGB matches
        /// GrisBleutedSombre at full opacity.
        /// </summary>
        public static readonly SolidColorBrush Gray5AvecOpacite10 = new(Color.FromArgb(25, 78, 93, 106));
        /// <summary>
        /// Alpha 12 out of 255 is about 4.7%.
        /// </summary>
        public static readonly SolidColorBrush WhiteAvecOpacite5 = new(Color.FromArgb(12, 255, 255, 255));

        /*
        DICTIONNAIRE DE COULEURS
            Eclat
            - 06 84 F8		Bleu TelbeZa
            - 10 97 9D		Vert MyDashboard
            - ED 96 52		Orange MyAppli
            - E5 6B 6F		Rouge TelbeZaData

            Font / BG (Eclat très clair)
            - E3 F5 FF		Bleu TelbeZa (Clr)
            - E0 F4 F4		Vert MyDashboard (Clr)
            - FF F0 E1		Orange MyAppli (Clr)
        */


        // TelbeZa
        public static readonly Color TelbeZaPrincipalColor = Color.FromRgb(6, 132, 248);
        /// <summary>
        /// The principal and shadow entries are Color values rather than brushes, so they can be
        /// used where a Color, not a Brush, is required. Every shadow in this file has alpha 255,
        /// so each one is opaque.
        /// </summary>
        public static readonly Color TelbeZaPrincipalColorShadow = Color.FromArgb(255, 0, 44, 71);
        /// <summary>
        /// This brush is built from the Color field just above, so the order matters. Moved higher,
        /// it would read default(Color), transparent black with all channels 0, instead of that
        /// value.
        /// </summary>
        public static readonly SolidColorBrush TelbeZaPrincipal = new(TelbeZaPrincipalColor);
        public static readonly SolidColorBrush TelbeZaDark = new(Color.FromRgb(0, 93, 149));
        /// <summary>
        /// Same RGB as TelbeZaPrincipalColor, but a separate brush instance.
        /// </summary>
        public static readonly SolidColorBrush TelbeZaLight = new(Color.FromRgb(6, 132, 248));
        public static readonly SolidColorBrush TelbeZaTresLight = new(Color.FromRgb(227, 245, 255));

        // MyDashboard
        public static readonly Color BuilderPrincipalColor = Color.FromRgb(16, 151, 157);
        public static readonly Color BuilderPrincipalColorShadow = Color.FromArgb(255, 0, 49, 50);
        public static readonly SolidColorBrush BuilderPrincipal = new(BuilderPrincipalColor);
        public static readonly SolidColorBrush BuilderDark = new(Color.FromRgb(15, 136, 141));
        public static readonly SolidColorBrush BuilderLight = new(Color.FromRgb(208, 235, 236));
        public static readonly SolidColorBrush BuilderTresLight = new(Color.FromRgb(232, 245, 246));

        public static readonly Color PagePrincipalColor = Color.FromRgb(105, 209, 197);
        /// <summary>
        /// This shadow has the same RGB (0,49,50) as the previous palette's shadow, but it is held
        /// in its own field.
        /// </summary>
        public static readonly Color PagePrincipalColorShadow = Color.FromArgb(255, 0, 49, 50);
        public static readonly SolidColorBrush PagePrincipal = new(PagePrincipalColor);
        public static readonly SolidColorBrush PageDark = new(Color.FromRgb(94, 188, 177));
        public static readonly SolidColorBrush PageLight = new(Color.FromRgb(225, 246, 244));
        public static readonly SolidColorBrush PageTresLight = new(Color.FromRgb(240, 250, 249));

        // MyAppli
        public static readonly Color MessengerPrincipalColor = Color.FromRgb(237, 150, 82);
        public static readonly Color MessengerPrincipalColorShadow = Color.FromArgb(255, 90, 52, 0);
        public static readonly SolidColorBrush MessengerPrincipal = new(MessengerPrincipalColor);
        public static readonly SolidColorBrush MessengerDark = new(Color.FromRgb(213, 135, 74));
        public static readonly SolidColorBrush MessengerLight = new(Color.FromRgb(255, 178, 77));
        public static readonly SolidColorBrush MessengerTresLight = new(Color.FromRgb(255, 246, 235));

        // TelbeZaData
        public static readonly Color DataPrincipalColor = Color.FromRgb(229, 107, 111);
        public static readonly Color DataPrincipalColorShadow = Color.FromArgb(255, 75, 5, 38);
        /// <summary>
        /// This section defines only the principal color, its shadow and its brush, with no Dark or
        /// Light variants.
        /// </summary>
        public static readonly SolidColorBrush DataPrincipal = new(DataPrincipalColor);



        #region En vrac
        // Barre d'avancement d'un chargement ETL
        public static readonly SolidColorBrush VertChargementEtl = new(Color.FromArgb(255, 21, 184, 168));
        /// <summary>
        /// All the progress colors use FromArgb with alpha 255, which gives the same result as
        /// FromRgb.
        /// </summary>
        public static readonly SolidColorBrush OrangeChargementEtl = new(Color.FromArgb(255, 255, 144, 0));
        public static readonly SolidColorBrush RougeChargementEtl = new(Color.FromArgb(255, 242, 43, 79));
        /// <summary>
        /// This has the same RGB as Gris5 but is a separate instance, so a reference comparison
        /// between the two is false.
        /// </summary>
        public static readonly SolidColorBrush GrisTexteChargementEtl = new(Color.FromArgb(255, 54, 60, 79));

        // Rouge de Warning
        public static readonly SolidColorBrush RougeWarning = new(Color.FromArgb(255, 201, 49, 44));
        public static readonly SolidColorBrush RougeWarningClair = new(Color.FromArgb(255, 251, 207, 208));

        // Rouge utilisé dans le CTRL de la PageCheck
        public static readonly SolidColorBrush RougeCheck = new(Color.FromArgb(255, 210, 67, 67));
        public static readonly SolidColorBrush RougeErreur = new(Color.FromArgb(255, 222, 27, 23));

        // TelbeZaApp - Variables supplémentaires
        public static readonly SolidColorBrush RougeAdobeAcrobat = new(Color.FromArgb(255, 179, 24, 23));
        public static readonly SolidColorBrush OrangeAvertissement = new(Color.FromArgb(255, 229, 156, 0));
        public static readonly SolidColorBrush OrangeFavoris = new(Color.FromArgb(255, 255, 114, 0));
        public static readonly SolidColorBrush OrangeLicences = new(Color.FromArgb(255, 255, 170, 0));
        /// <summary>
        /// This has the same RGB as OrangeAlerteAdministrator below, but the two remain independent
        /// instances.
        /// </summary>
        public static readonly SolidColorBrush OrangeObsolescence = new(Color.FromArgb(255, 254, 165, 67));
        public static readonly SolidColorBrush Gris32Foreground = new(Color.FromArgb(255, 50, 50, 50));

        // Teintes de gris du rapport
        public static readonly SolidColorBrush GrisBA = new(Color.FromArgb(255, 186, 186, 186));
        public static readonly SolidColorBrush GrisDB = new(Color.FromArgb(255, 219, 219, 219));
        public static readonly SolidColorBrush GrisEB = new(Color.FromArgb(255, 235, 235, 235));
        public static readonly SolidColorBrush Gris4E = new(Color.FromArgb(255, 78, 78, 77));
        public static readonly SolidColorBrush Gris65 = new(Color.FromArgb(255, 101, 101, 101));
        public static readonly SolidColorBrush Gris6F = new(Color.FromArgb(255, 111, 111, 111));
        public static readonly SolidColorBrush Gris7B = new(Color.FromArgb(255, 123, 123, 123));
        public static readonly SolidColorBrush Gris7F = new(Color.FromArgb(255, 127, 127, 127));
        public static readonly SolidColorBrush GrisA2 = new(Color.FromArgb(255, 162, 162, 162));
        public static readonly SolidColorBrush GrisBE = new(Color.FromArgb(255, 190, 190, 190));
        public static readonly SolidColorBrush GrisC6 = new(Color.FromArgb(255, 198, 198, 198));
        public static readonly SolidColorBrush GrisDA = new(Color.FromArgb(255, 218, 218, 218));
        public static readonly SolidColorBrush GrisF2 = new(Color.FromArgb(255, 242, 242, 242));
        public static readonly SolidColorBrush GrisB2 = new(Color.FromArgb(255, 178, 178, 178));
        public static readonly SolidColorBrush RougePage = new(Color.FromArgb(255, 255, 27, 27));
        public static readonly SolidColorBrush GrisD2 = new(Color.FromArgb(255, 210, 210, 210));
        public static readonly SolidColorBrush JauneDiffusionAnalyse = new(Color.FromArgb(255, 251, 209, 64));
        public static readonly SolidColorBrush Gris70 = new(Color.FromArgb(255, 112, 112, 112));
        public static readonly SolidColorBrush GrisE9 = new(Color.FromArgb(255, 233, 233, 233));
        public static readonly SolidColorBrush GrisF8 = new(Color.FromArgb(255, 248, 248, 248));

        // TelbeZaApp - Couleurs supplémentaires pour les visuels de l'administrator
        public static readonly SolidColorBrush RougeErreurAdministrator = new(Color.FromArgb(255, 251, 38, 38));
        public static readonly SolidColorBrush VertSuccesAdministrator = new(Color.FromArgb(255, 64, 207, 145));
        public static readonly SolidColorBrush OrangeAlerteAdministrator = new(Color.FromArgb(255, 254, 165, 67));
        /// <summary>
        /// This differs from VertSuccesAdministrator by one in each channel (63,206,144 against
        /// 64,207,145), so the two nearly equal greens are separate brushes.
        /// </summary>
        public static readonly SolidColorBrush AdministratorVertAutorised = new(Color.FromArgb(255, 63, 206, 144));
        /// <summary>
        /// This has the same RGB as Gris6F.
        /// </summary>
        public static readonly SolidColorBrush AdministratorGrisUndefined = new(Color.FromArgb(255, 111, 111, 111));
        public static readonly SolidColorBrush AdministratorRougeInterdit = new(Color.FromArgb(255, 206, 63, 77));
        public static readonly SolidColorBrush AdministratorTurquoiseConsommation = new(Color.FromArgb(255, 0, 166, 169));
        public static readonly SolidColorBrush GrisBleutedClair = new(Color.FromArgb(255, 172, 177, 183));
        public static readonly SolidColorBrush GrisBleutedSombre = new(Color.FromArgb(255, 78, 93, 106));
        public static readonly SolidColorBrush GrisC7 = new(Color.FromArgb(255, 199, 199, 199));
        /// <summary>
        /// Over a pure white background, black at alpha 36 composites to 255 - 36 = 219 per
        /// channel, the GrisDB value. Alpha 20 on the next line gives 255 - 20 = 235, the GrisEB
        /// value.
        /// </summary>
        public static readonly SolidColorBrush GrisDBTransparent = new(Color.FromArgb(36, 0, 0, 0)); // Gris 85 à 14%
        public static readonly SolidColorBrush GrisEBTransparent = new(Color.FromArgb(20, 0, 0, 0)); // Gris 85 à 8%

        // Couleur de fond des vues en tuile
        public static readonly SolidColorBrush VoileFenetreNoir = new(Color.FromArgb(102, 0, 0, 0));
        /// <summary>
        /// Each VoileBlanc suffix is the opacity percent, stored as that share of 255: 10 gives 26,
        /// 50 gives 128 and 95 gives 242.
        /// </summary>
        public static readonly SolidColorBrush VoileBlanc10 = new(Color.FromArgb(26, 255, 255, 255));
        public static readonly SolidColorBrush VoileBlanc20 = new(Color.FromArgb(51, 255, 255, 255));
        public static readonly SolidColorBrush VoileBlanc30 = new(Color.FromArgb(77, 255, 255, 255));
        public static readonly SolidColorBrush VoileBlanc36 = new(Color.FromArgb(91, 255, 255, 255));
        public static readonly SolidColorBrush VoileBlanc40 = new(Color.FromArgb(102, 255, 255, 255));
        public static readonly SolidColorBrush VoileBlanc50 = new(Color.FromArgb(128, 255, 255, 255));
        public static readonly SolidColorBrush VoileBlanc60 = new(Color.FromArgb(153, 255, 255, 255));
        public static readonly SolidColorBrush VoileBlanc70 = new(Color.FromArgb(179, 255, 255, 255));
        public static readonly SolidColorBrush VoileBlanc80 = new(Color.FromArgb(204, 255, 255, 255));
        public static readonly SolidColorBrush VoileBlanc90 = new(Color.FromArgb(230, 255, 255, 255));
        public static readonly SolidColorBrush VoileBlanc95 = new(Color.FromArgb(242, 255, 255, 255));

        // Barre de progression
        public static readonly SolidColorBrush VertProgressBar = new(Color.FromArgb(255, 187, 210, 68));

        public static readonly SolidColorBrush VertExcel = new(Color.FromArgb(255, 33, 115, 70));

        // Tableau de couleur des états ETL
        public static readonly SolidColorBrush[] CouleursEtatEtl = new[] { RougeErreur, Gris32Foreground };
        /// <summary>
        /// Element 0 is GrisEB and element 1 is RougeWarning, under the same ordering rule as the
        /// array above.
        /// </summary>
        public static readonly SolidColorBrush[] CouleursWarningTextBoxFiligraneLight = { GrisEB, RougeWarning };

        public static readonly SolidColorBrush PageBoutonDesactiveFondColore = new(Color.FromRgb(13, 121, 126));
        #endregion
    }
}
