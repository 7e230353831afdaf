/*
 * Declares the configure-webservers verb. On top of the Report Server connection options it takes
 * center, API and auth URLs, plus a switch that asks for the URLs to be tested first.
 */
using CommandLine;
using TelbeZa.Obsolete.Helper;

namespace TelbeZa.Obsolete.Commande
{
    [Verb("configure-webservers", HelpText = "Configurer les serveurs Web")]
    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class ConfigurerServeursWeb : CommandeAvecGestionDuCompteBase
    {
        internal override EnumTypeCommande Type { get => EnumTypeCommande.ConfigureWebServers; }

        #region Commande CommandLine
        /// <summary>
        /// The three URL options share the group OptionsWebServers, so the parser demands at least
        /// one of them, and any single one may be omitted.
        /// </summary>
        [Option("center-url", Group = "OptionsWebServers", HelpText = "Url du service web center (contient l'address des autres webservers")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? CenterUrl { get; set; }


        [Option("api-url", Group = "OptionsWebServers", HelpText = "Url du service web API (limite le temps d'exécution et évite l'écroulement des webresources).")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? ApiUrl { get; set; }


        [Option("auth-url", Group = "OptionsWebServers", Required = false, HelpText = "Url du service web Auth (Service d'autentification).")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? AuthUrl { get; set; }


        /// <summary>
        /// A bool option is a switch: writing --with-test sets it to true, and leaving it out keeps
        /// false.
        /// </summary>
        [Option("with-test", Required = false, HelpText = "Vérifier les urls par des tests d'appel avant le paramétrage.", Default = false)]
        [System.Reflection.Obfuscation(Exclude = true)]
        public bool WithTest { get; set; }

        #endregion
    }
}
