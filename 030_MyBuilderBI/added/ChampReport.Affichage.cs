using MyBuilder.Engine.MyEnum;

namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// What the Builder's rules and saved table structure read of a field: whether it shows, and how its break lays out.
    /// </summary>
    public partial class ChampReport
    {
        public bool IsActifEtVisible => IsActif && IsVisible;

        public bool IsRuptureLigne => Rupture == EnumRupture.Ligne;

        public bool IsRuptureColonne => Rupture == EnumRupture.Colonne;

        public bool IsRuptureFeuille => Rupture == EnumRupture.Feuille;
    }
}
