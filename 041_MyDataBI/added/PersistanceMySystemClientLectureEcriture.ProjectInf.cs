using MyKernel.BI.BI.Classe;
using MyKernel.BI.Persistance.MyEnum;
using MyException.FW.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyData.BI.Persistance.Classe;

/// <summary>
/// The project's own settings (name, options, attributes) sent to the server as its project file.
/// </summary>
public partial class PersistanceMySystemClientLectureEcriture
{
    public RetourAvecErreur EnregistrerProjectInf(Projet projet)
    {
        var groupe = new GroupePersistantDico(projet.Cle);
        projet.Enregistrer(groupe, EnumEnregistrerArgs.Enregistrable);
        return _ServicePersistanceMySystem.EnregistrerProjectInf(groupe.ToGroupePersistantBinaire(), EnumTypeStockageFichier.XML);
    }
}
