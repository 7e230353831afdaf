using IxbeRix.RUI.Service;
using IxbeRix.RUI.VueModele.Interface;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Jeton;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.BI.Service.Interface;
using MyKernel.BI.BI.Utils;
using MyKernel.BI.Classe;
using MyKernel.BI.Service.Interface;
using MyKernel.RUI.Commun;
using MyTranslation.FW;
using System.ServiceModel;

namespace IxbeRix.RUI.VueModele
{
    [CallbackBehavior(UseSynchronizationContext = false)]
    public sealed partial class ExecutionETLDC : VueModeleBaseDC, IServiceETLCallBack, ISimulateur, ISpinner
    {
    }
}
