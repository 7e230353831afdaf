using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;

/// <summary>The sign-in's extra OAuth parameters added and removed; each change asks for a new connection test.</summary>
internal sealed partial class ConnexionCDataVM
{
    private void AjouterParametre()
    {
        _ParametreSupplementaireOAuthParams.Add(new ParametreSupplementaireCDataVM(new ParametreSupplementaireCData(), NotifierModification));
        NotifierModification();
    }

    private void SupprimerParametre(ParametreSupplementaireCDataVM parametre)
    {
        _ParametreSupplementaireOAuthParams.Remove(parametre);
        NotifierModification();
    }
}
