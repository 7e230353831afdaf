using System;
using System.Collections.Generic;
using System.Linq;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.MyManager.Classe;
using MyKernel.RUI.UndoRedo;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// Builds the view model of a filter for the filter lists and the filter editor.
    /// </summary>
    public static partial class FabriqueFiltreVM
    {
        public static FiltreVM CreerFiltreVM(Filtre filtre, ManagerProjetClient manager, UndoRedoManager undoRedoManager, ISelecteur selecteur,
            Action updateNbreFiltres, Func<RegleBase> getObsolescenceAVerifier, Projet projet, bool isAutoriserPreviousRecord = false)
        {
            return creer(filtre, manager, undoRedoManager, selecteur, updateNbreFiltres, getObsolescenceAVerifier, projet, isAutoriserPreviousRecord);
        }
    }
}

namespace MyKernel.RUI.VueModele.Helper
{
    /// <summary>
    /// The operators that the filter editor offers.
    /// </summary>
    public static class OperateurVMHelper
    {
        /// <summary>
        /// Every operator of a filter, in the order of the enum.
        /// </summary>
        public static List<EnumOperateur> GetOperateursFiltre() => Enum.GetValues<EnumOperateur>().ToList();
    }
}
