/*
 * View model over a Modele that copies the rules of a ModeleExecutionETLVM into its own Regles
 * collection and then starts their verification. It holds a read persistence object and an
 * undo/redo manager for use by derived classes.
 */
using IxbeRix.RUI.VueModele.Interface;
using GalroVik.RUI.VueModele;
using System.Windows.Input;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;

namespace IxbeRix.RUI.VueModele
{
    public class ConstructionModeleDataFriendsVM : VueModeleBase<Modele>
    {
        protected readonly UndoRedoManager _UndoRedoManagerData;
        private readonly PersistanceMySystemClientLecture _persistanceMySystemClientLecture;

        public ConstructionModeleDataFriendsVM(PersistanceMySystemClientLecture persistanceMySystemClientLecture, Modele item, ModeleExecutionETLVM itemModeleVM, UndoRedoManager undoRedoManager)
            : base(item)
        {
            _persistanceMySystemClientLecture = persistanceMySystemClientLecture;
            _UndoRedoManagerData = undoRedoManager;

            foreach (var itemModeleVMRegle in itemModeleVM.Regles)
            {
                Regles.Add(itemModeleVMRegle);
            }

            // Verification starts only after the loop, so it covers every rule taken from
            // itemModeleVM.
            Regles.VerifierAsync();
        }


        public PersistanceMySystemClientLecture PersistanceMySystemClientLecture => _persistanceMySystemClientLecture;
        public string NomComplet => ObjetBinded.NomComplet;
        private ICommand _ChampDestinationDoubleCliqueCommand;

        /// <summary>
        /// Created on first access and then cached; the execute method is virtual and empty here,
        /// so derived classes supply the double-click behaviour.
        /// </summary>
        public ICommand ChampDestinationDoubleCliqueCommand => _ChampDestinationDoubleCliqueCommand ??= new DelegateCommand(ChampDestinationDoubleCliqueExecute);

        protected virtual void ChampDestinationDoubleCliqueExecute()
        {
        }
    }
}
