/*
 * Defines a command base that collects file paths from a repeatable option and from positional
 * arguments, merges them, and passes them with two boolean flags and a handler to
 * AppHelper.ChargerReportsAsync. Subclasses supply the command name, a fixed force value and the
 * handler. The constructor registers the argument and the options on MyCommande, and Appliquer
 * reads them back from the parse result when the command runs.
 */
using System;
using System.Collections.Generic;
using System.CommandLine;
using System.CommandLine.Invocation;
using System.Linq;
using System.Threading.Tasks;
using MyBuilder.RUI;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using MyKernel.RUI.Helper;

/// <summary>
/// Commande de base pour l'ouverture de fichiers passés en option ou en argument
/// </summary>
internal abstract class FileOpenCommandBase : CommandBase
{
    /// <summary>
    /// When true, forcing applies whatever the command line says; the first flag option can only
    /// add forcing, never turn it off.
    /// </summary>
    private readonly bool _estForce;
    private readonly EventHandler _handler;

    private readonly Option<bool> _flagOption = new Option<bool>(ResourceStrings.GetString(-1113803445), () => false, null)
    {
        IsRequired = false
    };

    private readonly Option<bool> _otherFlagOption = new Option<bool>(ResourceStrings.GetString(-1113803419), () => false, null)
    {
        IsRequired = false
    };

    /// <summary>
    /// Several paths may follow one occurrence of this option, because
    /// AllowMultipleArgumentsPerToken is set.
    /// </summary>
    private readonly Option<List<string>> _filesOption = new Option<List<string>>(ResourceStrings.GetString(-1113803402), () => new List<string>(), null)
    {
        IsRequired = false,
        AllowMultipleArgumentsPerToken = true
    };

    private readonly Argument<List<string>> _filesArgument = new Argument<List<string>>(ResourceStrings.GetString(-1113803644), () => new List<string>(), null)
    {
        Arity = ArgumentArity.ZeroOrMore
    };

    internal FileOpenCommandBase(string pNom, bool pEstForce, EventHandler pHandler) : base(pNom)
    {
        _estForce = pEstForce;
        _handler = pHandler;

        MyCommande.AddArgument(_filesArgument);
        CommandBaseExtensions.AddOptionCaseInsensitive(MyCommande, _flagOption);
        CommandBaseExtensions.AddOptionCaseInsensitive(MyCommande, _otherFlagOption);
        CommandBaseExtensions.AddOptionCaseInsensitive(MyCommande, _filesOption);
    }

    protected override async Task Appliquer(InvocationContext pInvocationContext)
    {
        bool lEstForce = _estForce || pInvocationContext.ParseResult.GetValueForOption(_flagOption);
        bool lOtherFlag = pInvocationContext.ParseResult.GetValueForOption(_otherFlagOption);
        List<string> lFichiersOption = pInvocationContext.ParseResult.GetValueForOption(_filesOption);
        List<string> lFichiersArgument = pInvocationContext.ParseResult.GetValueForArgument(_filesArgument);

        // Replaces a null parse value with an empty list, because the HashSet constructor below
        // needs a list.
        if (lFichiersOption == null)
            lFichiersOption = new List<string>();

        // Merges option and argument paths and drops repeats that differ only by case. For
        // example, A.xml given as an option and a.xml as an argument leave one entry, A.xml,
        // because UnionWith keeps the element already present. HashSet does not promise an order,
        // so the list passed on may not follow the command-line order.
        HashSet<string> lFichiers = new HashSet<string>(lFichiersOption, StringComparer.OrdinalIgnoreCase);
        lFichiers.UnionWith(lFichiersArgument ?? new List<string>());

        RetourAvecErreur lRetour = await AppHelper.ChargerReportsAsync(lEstForce, lFichiers.ToList(), lOtherFlag, _handler);

        // A failed result is shown through Prompt with an empty second argument, and the method
        // then returns normally.
        if (!lRetour.IsOperationReussie)
            Prompt.ShowRetourAvecErreur(lRetour, string.Empty);
    }
}
