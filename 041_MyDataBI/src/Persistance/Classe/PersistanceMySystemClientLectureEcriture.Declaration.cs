using MyData.BI.Exportateur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.Core.Helper;
using MyKernel.BI.Extracteur;
using MyKernel.BI.Extracteur.Classe;
using MyKernel.BI.Manager;
using MyKernel.BI.Moteur;
using MyKernel.BI.Optimiseur;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Persistance.Helper;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.BI.Requeteur;
using MyKernel.FW.Manager;
using MyData.BI.Requeteur;
using MyData.Classe.Enum;
using MyData.Helper;
using MyData.Notification;
using MyException.FW.Classe;
using MyFile.Data.Classe;
using MyFile.Data.Helper;
using GalroVik.FW.Helper;
using MyIdentity.BI.BI.Helper;
using MyIdentity.BI.Classe;
using MyPersistance.FW.Manager;
using MyPersistance.FW.RepositoryClasse;
using MyKernel.BI.Persistance.Extension;

namespace MyData.BI.Persistance.Classe
{
    public partial class PersistanceMySystemClientLectureEcriture : MyKernel.BI.Persistance.Classe.PersistanceMySystemClientProgramation
    {
    }
}
