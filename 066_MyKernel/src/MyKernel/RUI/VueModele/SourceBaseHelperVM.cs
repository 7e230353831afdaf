/*
 * Exposes SourceBaseVM's internal NomServeurUpper property-change name outside the assembly.
 */
using MyKernel.BI.BI.Classe;

namespace MyKernel.RUI.VueModele
{
    public static class SourceBaseHelperVM
    {
        public static readonly string NomServeurUpperName = SourceBaseVM<SourceBase>.NomServeurUpperName;
    }
}
