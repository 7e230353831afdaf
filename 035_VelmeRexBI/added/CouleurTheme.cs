namespace VelmeRex.BI.Classe.Theme
{
    using VelmeRex.BI.MyEnum.Theme;
    using MyException.FW.Classe;
    using MyKernel.BI.BI.Interface;
    using MyPersistance.FW.Persistance.Classe;
    using MyPersistance.FW.Persistance.Interface;
    using System;
    using System.Diagnostics;
    using System.Drawing;

    /// <summary>
    /// A colour of a theme (palette, trend, complementary or independent colour) with its number in its kind;
    /// used by palettes, themes and swatches, saved and copied like CouleurNuancier.
    /// </summary>
    [DebuggerDisplay("{TypeCouleur} {Numero} - {Couleur}")]
    public sealed class CouleurTheme : IEquatable<CouleurTheme>, ICopyable, IEnregistrable
    {
        private CouleurTheme()
        {
        }

        public CouleurTheme(EnumTypeCouleur typeCouleur, int numero, Color couleur)
        {
            TypeCouleur = typeCouleur;
            Numero = numero;
            Couleur = couleur;
        }

        /// <summary>A colour given by its identifier (kind and number), as PaletteTelbeZa pins its trend colours.</summary>
        public CouleurTheme(IdentifiantCouleur identifiant, Color couleur) : this(identifiant.TypeCouleur, identifiant.Numero, couleur)
        {
        }

        /// <summary>A named colour given by its HTML code (#RRGGBB), as the swatches list their default colours.</summary>
        public CouleurTheme(string codeHtml, string nom)
        {
            Couleur = ColorTranslator.FromHtml(codeHtml);
            Nom = nom;
        }

        public EnumTypeCouleur TypeCouleur { get; private set; }

        public int Numero { get; private set; }

        public Color Couleur { get; set; }

        public string Nom { get; private set; }

        public ICopyable CreerInstance() => new CouleurTheme();

        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            if (!(elementACopier is CouleurTheme typedElement))
                throw new MyCore.FW.Classe.InterneException("Copie d'un objet de type " + elementACopier.GetType() + " impossible pour un objet de type " + GetType());

            TypeCouleur = typedElement.TypeCouleur;
            Numero = typedElement.Numero;
            Couleur = typedElement.Couleur;
            Nom = typedElement.Nom;
        }

        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            TypeCouleur = groupe.GetProprieteAndRemove(nameof(TypeCouleur), TypeCouleur);
            Numero = groupe.GetProprieteAndRemove(nameof(Numero), 0);
            Couleur = groupe.GetProprieteAndRemove(nameof(Couleur), Color.Empty);
            Nom = groupe.GetProprieteAndRemove<string>(nameof(Nom), null);
            return new RetourAvecListErreur();
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur(TypeCouleur, nameof(TypeCouleur));
            groupe.AjouterValeur(Numero, nameof(Numero));
            groupe.AjouterValeur(Couleur, nameof(Couleur));
            groupe.AjouterValeur(Nom, nameof(Nom), null);
        }

        public string Cle => nameof(CouleurTheme);

        public bool Equals(CouleurTheme other) =>
            other is not null && TypeCouleur == other.TypeCouleur && Numero == other.Numero && Couleur.ToArgb() == other.Couleur.ToArgb();

        public override bool Equals(object obj) => obj is CouleurTheme other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(TypeCouleur, Numero, Couleur.ToArgb());

        /// <summary>Two colours are equal by their kind, number and colour (Palette compares its trend colours so).</summary>
        public static bool operator ==(CouleurTheme couleur1, CouleurTheme couleur2) => couleur1 is null ? couleur2 is null : couleur1.Equals(couleur2);

        public static bool operator !=(CouleurTheme couleur1, CouleurTheme couleur2) => !(couleur1 == couleur2);
    }
}
