/*
 * Adds an option to a command after giving it every alias from
 * ConstantesLignesDeCommandeProduitsBE.GetAliases that it lacks for its name.
 */
using System.CommandLine;
using System.Linq;
using MyKernel.BI.Constants;

namespace MyKernel.RUI.Helper;

public static class CommandBaseExtensions
{
    public static void AddOptionCaseInsensitive(this Command command, Option option)
    {
        foreach (var alias in ConstantesLignesDeCommandeProduitsBE.GetAliases(((Symbol)option).Name))
        {
            if (!option.Aliases.Contains(alias))
                option.AddAlias(alias);
        }

        command.AddOption(option);
    }
}
