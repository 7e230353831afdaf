using System;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.MyManager.Classe;
using MyKernel.RUI.UndoRedo;

namespace MyKernel.RUI.VueModele
{
    public static partial class FabriqueFiltreVM
    {
        private static Func<Filtre, ManagerProjetClient, UndoRedoManager, ISelecteur, Action, Func<RegleBase>, Projet, bool, FiltreVM> creer =
            (filtre, manager, undoRedoManager, selecteur, updateNbreFiltres, getObsolescenceAVerifier, projet, isAutoriserPreviousRecord) =>
                new FiltreVM(filtre, manager, undoRedoManager, selecteur, updateNbreFiltres, getObsolescenceAVerifier, projet, isAutoriserPreviousRecord);

        /// <summary>
        /// The program started gives the view model of its own filters, which every filter list and editor then builds.
        /// </summary>
        public static void Initialiser(Func<Filtre, ManagerProjetClient, UndoRedoManager, ISelecteur, Action, Func<RegleBase>, Projet, bool, FiltreVM> creerFiltreVM)
        {
            creer = creerFiltreVM;
        }
    }
}
