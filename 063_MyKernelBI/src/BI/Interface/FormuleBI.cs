using System.Collections.Generic;
using System.Linq;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Execution.Formule;

namespace MyKernel.BI.BI.Interface
{
    /// <summary>
    /// Membres des formules que le moteur (064 RecuperateurValeurs*Helper) lit.
    /// </summary>
    public static class FormuleBIMoteurHelper
    {
        extension(IFormuleBI formuleBI)
        {
            /// <summary>Seul un filtre a des attributs non renseignés (Filtre.IsAttributeNotSet) ; un champ n'en a pas.</summary>
            public bool IsAttributeNotSet => formuleBI is Filtre filtre && filtre.IsAttributeNotSet;

            /// <summary>Toutes les formules de la formule de l'objet (aucune sans formule).</summary>
            public IEnumerable<FormuleBase> EnumererFormulesBase() => formuleBI.FormuleTelbeZa?.EnumererFormulesBase() ?? Enumerable.Empty<FormuleBase>();
        }

        extension(FormuleBase formule)
        {
            /// <summary>La formule et toutes ses formules imbriquées (EnumererToutesFormules).</summary>
            public IEnumerable<FormuleBase> EnumererFormulesBase() => formule.EnumererToutesFormules();
        }
    }
}
