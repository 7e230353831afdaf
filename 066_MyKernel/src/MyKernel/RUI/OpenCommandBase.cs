/*
 * Base for the open command line command. It declares options for server, account, project and
 * login, and registers all four on the command during construction. RecupererValeurs parses
 * arguments and reads back the server, account and project values.
 */
using GalroVik.FW.Classe;
using System.CommandLine;
using System.CommandLine.Parsing;

namespace MyKernel.RUI
{
  public abstract class OpenCommandBase : CommandBase
  {
    #region Fields

    protected readonly Option<string>? _OptServeur = new(MyKernel.BI.Constants.ConstantesLignesDeCommandeProduitsBE.OptionsProjet.SERVER_OPTION);
    protected readonly Option<int?> _OptAccount = new(MyKernel.BI.Constants.ConstantesLignesDeCommandeProduitsBE.OptionsProjet.ACCOUNT_OPTION);
    protected readonly Option<string?> _OptProject = new(MyKernel.BI.Constants.ConstantesLignesDeCommandeProduitsBE.OptionsProjet.PROJECT_OPTION);
    protected readonly Option<string>? _OptProjectLogin = new(MyKernel.BI.Constants.ConstantesLignesDeCommandeProduitsBE.OptionsProjet.LOGIN_OPTION);

    #endregion Fields

    #region Constructeurs

    /// <summary>
    /// Field initializers run before the base constructor, so all four options already exist when
    /// this body adds them to MyCommande.
    /// </summary>
    protected OpenCommandBase() : base(MyKernel.BI.Constants.ConstantesLignesDeCommandeProduitsBE.Commandes.OPEN_COMMAND)
    {
      MyCommande.AddOption(_OptServeur);
      MyCommande.AddOption(_OptAccount);
      MyCommande.AddOption(_OptProject);
      MyCommande.AddOption(_OptProjectLogin);
    }

    #endregion Constructeurs

    #region Methods

    /// <summary>
    /// Returns ("", -1, "") when the parsed command is not the open command. A missing option
    /// yields its default; for example, only a server argument gives (url, -1, ""). The login
    /// option is not read here.
    /// </summary>
    public (string Url, int Identifiant, string Project) RecupererValeurs(string[] args, Parser parser)
    {
      ParseResult parseArg = parser.Parse(args);
      if (parseArg.CommandResult.Command.Name == MyKernel.BI.Constants.ConstantesLignesDeCommandeProduitsBE.Commandes.OPEN_COMMAND)
      {
        var url = parseArg.CommandResult.GetValueForOption(_OptServeur) ?? string.Empty;
        var compteId = parseArg.CommandResult.GetValueForOption(_OptAccount) ?? -1;
        var project = parseArg.CommandResult.GetValueForOption(_OptProject) ?? string.Empty;
        return (url, compteId, project);
      }
      return (string.Empty, -1, string.Empty);
    }

    #endregion Methods
  }
}
