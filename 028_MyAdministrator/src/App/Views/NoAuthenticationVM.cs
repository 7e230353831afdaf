/*
 * Editing view model for the no-authentication option; it adds nothing to the shared base.
 */
using MyKernel.BI.Authentification;

namespace App.Views
{
    internal sealed class NoAuthenticationVM : MyAdministrator.RUI.VueModele.AuthentificationParametresBaseVM<AucuneAuthentificationParametres>
    {
        public NoAuthenticationVM(AucuneAuthentificationParametres objet) : base(objet)
        {
        }
    }
}
