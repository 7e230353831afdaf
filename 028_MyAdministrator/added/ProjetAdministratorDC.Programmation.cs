using System;
using MyKernel.BI.BI.Classe;

namespace MyAdministrator.RUI.VueModele
{
    public sealed partial class ProjetAdministratorDC
    {
        private GestionProgrammationVM? _gestionProgrammation;

        /// <summary>
        /// The project's scheduling screen, built and filled on first use with the project's programmations.
        /// </summary>
        public GestionProgrammationVM GestionProgrammation
        {
            get
            {
                if (_gestionProgrammation is null)
                {
                    _gestionProgrammation = new GestionProgrammationVM(this, contexteProjet, _administratorDC.UndoRedoManager);
                    _gestionProgrammation.ActualiserProgrammations();
                }
                return _gestionProgrammation;
            }
        }

        /// <summary>
        /// Raised when a run ends, so that the screens showing that kind of log reload it.
        /// </summary>
        public event EventHandler<EnumTypeLog>? ActualiserModeleProjet;

        internal void ActualiserModeleProjetEvent(EnumTypeLog typeLog) => ActualiserModeleProjet?.Invoke(this, typeLog);

        internal void ChangeProjet(bool isModified) => SetIsModified(isModified);
    }
}
