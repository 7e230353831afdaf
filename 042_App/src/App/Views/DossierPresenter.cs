/*
 * Specializes the generic project-item view model for Dossier objects without adding any behavior,
 * so all state and logic come from the base class.
 */
namespace App.Views {
    using MyData.BI.Classe;
    using MyData.RUI.VueModele;
    using MyData.RUI.VueModele.Interface;
    using MyDatabase.Interface;
    using GalroVik.RUI.VueModele;
    using MyKernel.BI.BI.Classe;
    using MyKernel.BI.BI.Interface;
    using MyKernel.BI.BI.MyEnum;
    using MyKernel.RUI.Helper;
    using MyKernel.RUI.UndoRedo;
    using MyKernel.RUI.VueModele;
    using MyKernel.RUI.VueModele.Option;
    using MyKernel.RUI.VueModele.Option.Interface;
    using MyPersistance.Resources;
    using MyTranslation.FW;
    using Resx = MyTranslation.FW.Traduction;
    internal sealed class DossierPresenter : ProjetItemVM<MyKernel.BI.BI.Classe.Dossier> {
        /// <summary>
        /// Passes all seven arguments to the base constructor unchanged and in the same order, so a
        /// change to the base signature must be matched here.
        /// </summary>
        internal DossierPresenter(MyKernel.BI.BI.Classe.Dossier obj, ProjetDataDC projet, SourceProjetClient sourceProjet, UndoRedoManager undoRedoManager, IDossierVM<MyKernel.BI.BI.Classe.Dossier> dossierRoot, ProjetData projetData, GalroVik.RUI.VueModele.Interface.ISelecteur selecteur)
            : base(obj, projet, sourceProjet, undoRedoManager, dossierRoot, projetData, selecteur) {
        }
    }
}
