using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;

namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// The Builder's project, which the project factory creates for the Builder's product when a
    /// source signs in.
    /// </summary>
    public sealed class ProjetBuilder : Projet
    {
        public ProjetBuilder() : base(EnumProduit.Builder)
        {
        }
    }
}
