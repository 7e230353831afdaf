/*
 * Immutable holder for the settings given for a thermometer gauge: its ThermometreSerie, title,
 * identifier, gauge type, size, title position, two background colors, rounded corners, border
 * thickness and color, display mode, mask, comment and a set of flags. Several settings are paired
 * with a boolean recording whether that setting was redefined, and there are separate
 * isRedefinition and isAutonome flags. The struct only stores these flags and never reads them
 * itself. Values are set once by the constructor and read back through matching expression-bodied
 * properties, so changing a setting means building a new instance.
 */
using System.Drawing;
using MyTableur.FW.FW.MyEnum;

namespace MyTableur.FW.FW.Classe
{
    /// <summary>
    /// The parameterless default gives null strings, zero sizes, Color.Empty for every color, the
    /// enum value 0 for each enum field and every flag false.
    /// </summary>
    public readonly struct ThermometreProperties
    {
        /// <summary>
        /// ThermometreSerie is itself a readonly struct, so the series is held by value and Serie
        /// hands back a copy.
        /// </summary>
        private readonly ThermometreSerie serie;
        private readonly string titre;
        private readonly EnumTypeJauge typeJauge;
        private readonly string identifiant;
        private readonly int height;
        private readonly int width;
        private readonly EnumPositionTitreGraphique positionTitre;
        private readonly Color backgroundColor1;
        private readonly Color backgroundColor2;
        private readonly bool isCoinsArrondi;
        private readonly EnumEpaisseurBordure border;
        private readonly Color borderColor;
        private readonly EnumAffichageJauge affichage;
        private readonly string masque;
        /// <summary>
        /// A general flag kept beside the per-setting flags; nothing in this struct links it to
        /// them.
        /// </summary>
        private readonly bool isRedefinition;
        private readonly bool heightRedefini;
        private readonly bool widthRedefini;
        private readonly bool positionRedefini;
        private readonly bool positionTitreRedefini;
        private readonly bool backgroundColor1Redefini;
        private readonly bool backgroundColor2Redefini;
        private readonly bool isCoinsArrondiRedefini;
        private readonly bool typeJaugeRedefini;
        private readonly bool borderRedefini;
        private readonly bool borderColorRedefini;
        private readonly bool isAutonome;
        private readonly string commentaire;

        /// <summary>
        /// Stores every argument without checks, so null strings stay null and sizes may be zero or
        /// negative. The adjacent bool parameters are positional, so two flags passed in swapped
        /// order still compile; named arguments keep them apart. The body assigns fields in a
        /// different order from the parameter list, which changes nothing because each assignment
        /// is independent.
        /// </summary>
        public ThermometreProperties(string identifiant
                               , string titre
                               , EnumTypeJauge typeJauge
                               , ThermometreSerie serie
                               , int height
                               , int width
                               , EnumPositionTitreGraphique positionTitre
                               , Color backgroundColor1
                               , Color backgroundColor2
                               , bool isCoinsArrondi
                               , EnumEpaisseurBordure border
                               , Color borderColor
                               , EnumAffichageJauge affichage
                               , string masque
                               , bool isRedefinition
                               , bool heightRedefini
                               , bool widthRedefini
                               , bool positionRedefini
                               , bool positionTitreRedefini
                               , bool backgroundColor1Redefini
                               , bool backgroundColor2Redefini
                               , bool isCoinsArrondiRedefini
                               , bool typeJaugeRedefini
                               , bool borderRedefini
                               , bool borderColorRedefini
                               , bool isAutonome
                               , string commentaire)
        {
            this.serie = serie;
            this.height = height;
            this.width = width;
            this.positionTitre = positionTitre;
            this.backgroundColor1 = backgroundColor1;
            this.backgroundColor2 = backgroundColor2;
            this.isCoinsArrondi = isCoinsArrondi;
            this.border = border;
            this.borderColor = borderColor;
            this.affichage = affichage;
            this.masque = masque;
            this.isRedefinition = isRedefinition;
            this.heightRedefini = heightRedefini;
            this.widthRedefini = widthRedefini;
            this.positionRedefini = positionRedefini;
            this.positionTitreRedefini = positionTitreRedefini;
            this.backgroundColor1Redefini = backgroundColor1Redefini;
            this.backgroundColor2Redefini = backgroundColor2Redefini;
            this.isCoinsArrondiRedefini = isCoinsArrondiRedefini;
            this.typeJauge = typeJauge;
            this.borderRedefini = borderRedefini;
            this.borderColorRedefini = borderColorRedefini;
            this.titre = titre;
            this.typeJaugeRedefini = typeJaugeRedefini;
            this.identifiant = identifiant;
            this.isAutonome = isAutonome;
            this.commentaire = commentaire;
        }

        public ThermometreSerie Serie => serie;

        public string Titre => titre;

        public EnumTypeJauge TypeJauge => typeJauge;

        public string Identifiant => identifiant;

        public int Height => height;

        public int Width => width;

        public EnumPositionTitreGraphique PositionTitre => positionTitre;

        public Color BackgroundColor1 => backgroundColor1;

        public Color BackgroundColor2 => backgroundColor2;

        public bool IsCoinsArrondi => isCoinsArrondi;

        public EnumEpaisseurBordure Border => border;

        public Color BorderColor => borderColor;

        public EnumAffichageJauge Affichage => affichage;

        public string Masque => masque;

        public bool IsRedefinition => isRedefinition;

        public bool HeightRedefini => heightRedefini;

        public bool WidthRedefini => widthRedefini;

        public bool PositionRedefini => positionRedefini;

        public bool PositionTitreRedefini => positionTitreRedefini;

        public bool BackgroundColor1Redefini => backgroundColor1Redefini;

        public bool BackgroundColor2Redefini => backgroundColor2Redefini;

        public bool TypeJaugeRedefini => typeJaugeRedefini;

        public bool BorderRedefini => borderRedefini;

        public bool BorderColorRedefini => borderColorRedefini;

        public bool IsCoinsArrondiRedefini => isCoinsArrondiRedefini;

        public bool IsAutonome => isAutonome;

        public string Commentaire => commentaire;
    }
}
