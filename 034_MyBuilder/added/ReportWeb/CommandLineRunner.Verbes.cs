using System;
using System.CommandLine;
using System.CommandLine.Builder;
using System.CommandLine.Parsing;

internal static partial class CommandLineRunner
{
    /// <summary>
    /// The Builder's verbs under one root: the open command, the PowerPoint and Word refreshes, the
    /// zoom, the report-update tree and the label-only commands. The refreshes close the
    /// spreadsheet afterwards when this launch opened it; the open command binds the first
    /// render on the first launch only.
    /// </summary>
    private static RootCommand NewCommandLine(EventHandler contentRendered, bool isFermerTableur, bool isPremierLancement)
    {
        RootCommand racine = new RootCommand(string.Empty);
        foreach (CommandBase verbe in new CommandBase[]
        {
            new ShowProductCommand(contentRendered, isPremierLancement),
            new ApplyDisplayAction(contentRendered, isFermerTableur),
            new ErrorPromptAction(contentRendered, isFermerTableur),
            new AsyncRunCommand(contentRendered, isFermerTableur),
            new RemoveDisplayAction(contentRendered, isFermerTableur),
            new AsyncErrorPromptAction(contentRendered),
            new HandlerActionItem(contentRendered),
            new LabelActionItem(),
            new DefaultLabelItem(),
            new EmptyUndoAction(),
        })
        {
            racine.AddCommand(verbe.MyCommande);
        }

        return racine;
    }

    private static Parser BuildParser(RootCommand racine)
    {
        return new CommandLineBuilder(racine)
            .UseHelp()
            .UseParseErrorReporting()
            .UseExceptionHandler()
            .Build();
    }
}
