/*
 * Describes the command-line arguments accepted by the Execute verb.
 */
using CommandLine;
using GalroVik.FW.Helper;
using System;
using System.Collections.Generic;

namespace CyritiaCLI.Commande
{
    [Verb("Execute")]
    sealed class ExecuteCommand : CommandeGenerique
	{
		[Option("Server")]
		public String Server { get; set; }

		/// <summary>
		/// Parsing reports an error when Project is absent; Server and Items may be omitted.
		/// </summary>
		[Option("Project", Required = true)]
		public String Project { get; set; }

		[Option("Items")]
		public IEnumerable<String> Items { get; set; }
	}
}
