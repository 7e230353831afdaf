/*
 * Base for command-line commands. It builds a System.CommandLine Command under the given name,
 * makes the subclass's Appliquer its handler, and exposes it through MyCommande.
 */
#region using

using System.CommandLine;
using System.CommandLine.Invocation;
using System.Threading.Tasks;
#endregion

namespace MyKernel.RUI
{
    public abstract class CommandBase
    {
        private readonly Command _command;

        protected abstract Task Appliquer(InvocationContext context);

        protected CommandBase(string name)
        {
            _command = new Command(name);
            // Appliquer is only bound here, not called. It runs when the command is invoked.
            _command.SetHandler(Appliquer);
        }

        public Command MyCommande => _command;
    }
}
