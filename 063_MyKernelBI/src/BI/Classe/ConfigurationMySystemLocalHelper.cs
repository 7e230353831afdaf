/*
 * Extension lookup that finds a ConfigurationMySystemLocal in a sequence by its NomProjet, passing
 * a NomProjet selector to GetByNomOrDefault.
 */
using MyException.FW.Classe;
using MyKernel.BI.BI.Helper;
using System.Collections.Generic;

namespace MyKernel.BI.BI.Classe;

public static class ConfigurationMySystemLocalHelper
{
    public static ConfigurationMySystemLocal GetByNomProjet(this IEnumerable<ConfigurationMySystemLocal> configurations, string nomProjet)
    {
        return configurations.GetByNomOrDefault(nomProjet, c => c.NomProjet);
    }
}
