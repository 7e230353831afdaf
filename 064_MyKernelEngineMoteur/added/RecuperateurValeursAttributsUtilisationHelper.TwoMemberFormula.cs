using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule;
using MyKernel.Engine.Moteur.Interface;

namespace MyKernel.Engine.Moteur.Helper
{
    public static partial class RecuperateurValeursAttributsUtilisationHelper
    {
        /// <summary>
        /// L'attribut d'une formule à deux membres reçoit ses valeurs, puis la formule est refaite sur l'autre membre et
        /// l'attribut, dans cet ordre : un test avec son opérateur, toute autre formule (opérateur Aucun) de sa sorte.
        /// </summary>
        private static FormuleBase Affecter(IReadOnlyRecuperateurValeursUtilisation recuperateur, EnumOperateur operateur, EnumFormule formule, FormuleBase autre, FormuleAttribut attribut)
        {
            Affecter(recuperateur, attribut);
            return operateur == EnumOperateur.Aucun ? new Formule2Parametre(formule, autre, attribut) : new FormuleTest(autre, attribut, operateur);
        }
    }
}
