/*
 * Builds the "conf" command, attaches the set and set-center-url subcommands and the balancing
 * submodule to it, and then adds it to the given parent. The parent receives it only after all its
 * children are in place.
 */
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using TelbeZa.Helpers;
using TelbeZa.Commandes.Rooted.Server.Conf.Commands;
using System.CommandLine;
using TelbeZa.Commandes.Rooted.Server.Conf.Balancing;
using MyServer.RPC;
using MyServer.RPC.ServiceConsole;
using MyTranslation.FW;

namespace TelbeZa.Commandes.Rooted.Server.Conf;

internal static class ConfModule
{
    #region Méthodes

    public static
    void Generer(Command parent)
    {
        #region 1 - Creer la commande "conf"

        Command __conf = new("conf", Traduction.rs_cli_DescriptionModuleServeurConf);
        SetCommand.Generer(__conf);
        SetCenterURLCommand.Generer(__conf);

        #endregion
        #region 2 - Ajouter les sous-modules

        BalancingModule.Generer(__conf);

        #endregion

        parent.AddCommand(__conf);
    }

    #endregion
}
