using System.Collections.Generic;
using System.Linq;
using MyAdministrator.BI.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;

/// <summary>
/// A user is selectable only when its login is absent from the exclusion list; a null or
/// empty list leaves every user selectable.
/// </summary>
internal sealed class RechercheUtilisateurFiltreVM : RechercheUtilisateurBaseVM
{
    private readonly List<string> _GuidsToRemove;

    public RechercheUtilisateurFiltreVM(PersistanceProjetClient qPersistance, List<string> qGuidsToRemove) : base(EnumTypeRechercheUtilisateur.Utilisateurs, qPersistance, new List<UtilisateurBase>(), EnumModeRechercheUtilisateur.Tout, false)
    {
        _GuidsToRemove = qGuidsToRemove;
    }

    protected override bool IsUtilisateurSelectionnable(SelectedUtilisateurBaseVM qUtilisateurVM) => _GuidsToRemove == null || !_GuidsToRemove.Any() || _GuidsToRemove.All(x => x != ((SelectedUtilisateurVM)qUtilisateurVM).Login);
}
