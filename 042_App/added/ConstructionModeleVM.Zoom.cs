using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur.Classe.Zoom;
using MyKernel.RUI.Commun;

namespace MyData.RUI.VueModele
{
    public partial class ConstructionModeleVM
    {
        /// <summary>
        /// The zoom on the model's records runs the server's query, within the model's time-out; a file model's editor
        /// reads its file instead.
        /// </summary>
        protected virtual RetourAvecErreurDisposable<ExecutionZoomBase> GetExecutionZoomBase()
        {
            var source = _ProjetDataDC.GetSourceProjet();
            return new RetourAvecErreurDisposable<ExecutionZoomBase>(new ExecutionZoomMySystem(source.Configuration, EditeurRUI.Produit, source.PersistanceProjet, EnumTypeRequeteur.SQL, ((Modele)ObjetBinded).GetTimeOut()));
        }
    }
}
