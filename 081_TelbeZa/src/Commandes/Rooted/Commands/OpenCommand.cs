/*
 * Implements the hidden `open` subcommand. It finds a product executable next to the CLI, or in a
 * bin\Release build folder, and starts it with the forwarded arguments. For MyStudioPlus and
 * ReportingBureau it first tries to redirect to a running instance; MyStudioPlus instances are
 * keyed by server, account id and project taken from those arguments.
 */
using System;
using System.Collections.Generic;
using System.CommandLine;
using System.CommandLine.Invocation;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using MyException.FW.Classe;
using MyFile.Data.Helper;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.Win;
using MyIdentity.BI.MyEditeur.MyEnum;

namespace TelbeZa.Commandes.Rooted.Commands
{
    //Pour ouvrir ReportingBureau en interne, depuis MyStudio
    internal static class OpenCommand
    {
        /// <summary>
        /// Required product name. It is used both as the folder and as the executable name, and it
        /// is compared with `EnumProduit` names.
        /// </summary>
        private static readonly Option<string> _OpProduit;
        /// <summary>
        /// Collects the remaining tokens so they can be passed on. It defaults to an empty list
        /// when none are given.
        /// </summary>
        private static readonly Argument<IEnumerable<string>> _Args;

        static OpenCommand()
        {
            _OpProduit = new Option<string>("--product")
            {
                IsRequired = true
            };
            _Args = new Argument<IEnumerable<string>>(() => new List<string>());
        }

        public static void Generer(Command parent)
        {
            // Hidden so it does not appear in help output.
            var command = new Command("open", MyTranslation.FW.Traduction.rs_ReferencerServeurDeProjetDansProduitClient)
            {
                IsHidden = true
            };
            command.AddOption(_OpProduit);
            command.AddArgument(_Args);
            command.SetHandler(Appliquer);
            parent.AddCommand(command);
        }

        private static Task<int> Appliquer(InvocationContext context)
        {
            string produit = context.ParseResult.GetValueForOption(_OpProduit) ?? "";
            var values = context.ParseResult.GetValueForArgument(_Args).ToList();
            // "open" is prepended only when there are arguments to pass on. With none, the product
            // starts with an empty argument list.
            if (values.Count > 0) values.Insert(0, "open");

            var chemin = GetChemin(produit);
            if (chemin is null)
            {
                Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, "Le produit \"" + produit + "\" n'a pas été trouvé"));
                return Task.FromResult((int)EnumExitCode.Exception);
            }

            //Redirige s'il y a déjà une instance
            if (produit == EnumProduit.MyStudioPlus.ToString())
            {
                // Reads values from the forwarded arguments rather than from CLI options. Example:
                // ["open","--server","s1","--account","3","--project","p"] gives ("s1", 3, "p").
                var serveur = GetParameterValue("--server", values) ?? "";
                var idCompte = GetParameterValue("--account", values) ?? "";
                var projet = GetParameterValue("--project", values) ?? "";

                InstanceApplicationParProjet.RedirigerVersInstanceSiExiste(produit, values.ToArray(),
                    (_) => (serveur, int.Parse(idCompte), projet));
            }
            else if (produit == EnumProduit.ReportingBureau.ToString())
            {
                InstanceApplication.RedirigerVersInstanceSiExiste(produit, values);
            }
            
            // Control reaches this call once the redirect call has returned, and the executable is
            // started with the argument list built above.
            ProcessHelper.Start(chemin, values, false, false, false);
            return Task.FromResult((int)EnumExitCode.OK);
        }

        /// <summary>
        /// Returns the token after the first exact, case-sensitive match. It returns null when the
        /// name is missing or is the last token, e.g. for ["--server"].
        /// </summary>
        private static string? GetParameterValue(string parameterName, List<string> arguments)
        {
            var index = arguments.IndexOf(parameterName);
            if (index != -1 && index + 1 < arguments.Count)
            {
                return arguments[index + 1];
            }
            return null;
        }

        private static readonly string _CheminBin = PathHelper.Combiner("bin", "Release");
        /// <summary>
        /// Example for product "X": false gives X\X.exe, and true gives X\bin\Release\X.exe.
        /// </summary>
        private static string GetCheminRelatif(bool isPourVisual, string produit)
        {
            return Path.Join(produit, isPourVisual ? _CheminBin : "", produit + ".exe");
        }

        /// <summary>
        /// Tries the installed layout, with the product folder next to the CLI's folder, and then
        /// the build layout two levels higher. It returns null when neither file exists.
        /// </summary>
        private static string? GetChemin(string produit)
        {
            //dossier courant C:\Doc\TelbeZa\Binary\TelbeZa\TelbeZa.exe
            var dossierCourant = PathHelper.GetNomDossier(new Uri(Assembly.GetExecutingAssembly().Location).LocalPath);

            dossierCourant = Directory.GetParent(dossierCourant ?? "")?.FullName; //C:\Doc\TelbeZa\Binary
            var fi = new FileInfo(Path.Join(dossierCourant, GetCheminRelatif(false, produit)));
            if (fi.Exists)
            {
                return fi.FullName;
            }
            dossierCourant = Directory.GetParent(dossierCourant ?? "")?.FullName; //C:\Doc\TelbeZa
            dossierCourant = Directory.GetParent(dossierCourant ?? "")?.FullName; //C:\Doc
            fi = new FileInfo(Path.Join(dossierCourant, GetCheminRelatif(true, produit)));
            if (!fi.Exists)
            {
                return null;
            }

            return fi.FullName; //C:\Doc\TelbeZa\TelbeZa\bin\Release\TelbeZa.exe
        }
    }
}
