using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;

using Xunit;

/// <summary>
/// An error e-mail's recipient rule: whether several addresses are allowed comes from the e-mail, not from its
/// use of the default e-mail.
/// </summary>
public sealed class EmailInformationVMTests
{
    [Fact]
    public void An_error_email_of_its_own_accepts_several_valid_recipients()
    {
        var email = new EmailInformation { IsUtiliserEmailParDefaut = false, Destinataire = "ventes@exemple.fr;compta@exemple.fr" };

        var vm = new EmailInformationVM(email, EnumTypeVariables.EmailMessengerMailErreur, true, new EmailInformation(), new UndoRedoManager(null));

        Assert.True(vm.RegleEmailDestinataire.IsRespected, vm.RegleEmailDestinataire.Description);
    }
}
