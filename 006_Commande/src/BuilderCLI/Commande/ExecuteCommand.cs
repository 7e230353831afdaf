/*
 * Defines the "Execute" command-line verb, whose parsed options name a required workbook and an
 * optional sequence of items.
 */
using System.Collections.Generic;
using GalroVik.FW.Helper;
using CommandLine;

namespace BuilderCLI.Commande {
    [Verb("Execute", false)]
    internal sealed class ExecuteCommand : CommandeGenerique {
        [Option("Workbook", Required = true)]
        public string Workbook { get; set; }

        [Option("Items")]
        public IEnumerable<string> Items { get; set; }
    }
}
