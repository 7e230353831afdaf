namespace MyBuilder.BI.BI.Classe
{
    public abstract partial class ReportExecutableBase
    {
        /// <summary>
        /// Un report a un titre à afficher quand son type en porte un (every type but the
        /// title report itself, whose whole content is its text) et que le texte du titre n'est pas vide.
        /// </summary>
        internal static bool HasTitre(MyBuilder.Engine.MyEnum.EnumTypeReport typeReport, string titre)
        {
            return typeReport != MyBuilder.Engine.MyEnum.EnumTypeReport.Titre && !string.IsNullOrWhiteSpace(titre);
        }
    }
}
