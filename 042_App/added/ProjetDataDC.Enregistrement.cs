using System.Threading.Tasks;
using MyData.BI.Persistance.Classe;
using MyException.FW.Interface;

namespace MyData.RUI.VueModele;

/// <summary>
/// One model saved alone.
/// </summary>
public sealed partial class ProjetDataDC
{
    internal Task<IRetourAvecErreur> SaveAsync(ItemModeleDataVM modele)
    {
        var persistance = (PersistanceMySystemClientLectureEcriture)GetPersistanceClient();
        return Task.Run(() => persistance.EnregistrerItemProjet(modele.ObjetBinded, false));
    }
}
