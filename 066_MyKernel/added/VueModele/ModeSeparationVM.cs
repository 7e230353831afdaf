using MyKernel.BI.BI.MyEnum;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// A way of cutting a text file's lines into columns, as offered in the list: a delimiter or
    /// fixed width, with its label.
    /// </summary>
    public sealed class ModeSeparationVM
    {
        public ModeSeparationVM(EnumTypeFichier type, EnumSeparateur separateur, string libelle)
        {
            Type = type;
            Separateur = separateur;
            Libelle = libelle;
        }

        public EnumTypeFichier Type { get; }

        public EnumSeparateur Separateur { get; }

        public string Libelle { get; }

        public override string ToString() => Libelle;
    }
}
