using System;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Execution;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.RUI.VueModele;

/// <summary>
/// Rule on the formula of a field's label: an empty formula passes, any other must parse in the report's project.
/// </summary>
internal sealed class RegleFormuleLibelleValide : RegleBase
{
    private readonly Func<TexteFormule> _getFormule;
    private readonly Projet _projet;
    private readonly ContainerGenerateurIdentifiantChamp _container;

    public RegleFormuleLibelleValide(Func<TexteFormule> getFormule, Projet projet, ContainerGenerateurIdentifiantChamp container)
    {
        _getFormule = getFormule;
        _projet = projet;
        _container = container;
    }

    protected override void InternalVerifier()
    {
        IsRespected = true;
        Description = string.Empty;
        TexteFormule formule = _getFormule();
        if (string.IsNullOrEmpty(formule?.TexteOrigine))
            return;

        var retour = Interpreteur.IsFormuleValide(formule.TexteOrigine, formule.Langue, _projet, _container, false, EnumTypeExecution.Light);
        if (!retour.IsOperationReussie)
        {
            IsRespected = false;
            Description = retour.MessageErreur;
        }
    }
}
