/*
 * View model for a recently used model entry, exposing its configuration type, its name and a
 * selection command. Selecting the entry first checks whether the model is already loaded. If it
 * is not, the configuration manager loads it. If it is loaded and a source is found, a
 * source-selection action goes through the undo/redo manager and the loaded model is shown. The
 * ItemCharge overloads match the server name ignoring case, and the folder and model names
 * exactly.
 */
#region Usings

using System;
using System.Windows;
using System.Windows.Input;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.MyPreference.Classe;
using MyBuilder.BI.Persistance.Interface;
using MyBuilder.BI.Projet;
using MyBuilder.RUI.VueModele.UndoRedo;
using MyBuilder.RUI.VueModele.VueModeleManager;
using GalroVik.RUI.VueModele;
using GalroVik.FW;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyCore.FW.Helper;
using MyCore.FW.Interface;
using MyException.FW.Classe;
using MyException.FW.Interface;

#endregion

namespace MyBuilder.RUI.VueModele
{
    public sealed partial class ModeleRecentVM : VueModeleBase<ModeleRecent>
    {
        #region Variables privées

        private readonly BuilderBaseDC _builderVM;
        private ICommand _selectionnerModeleCommand;

        #endregion

        #region Constructeurs

        internal ModeleRecentVM(ModeleRecent c, BuilderBaseDC builderVm) : base(c)
        {
            _builderVM = builderVm;
        }

        #endregion

        #region Propriétés

        public EnumConfigurationModeleRecent TypeConfiguration => ObjetBinded.TypeConfigurationModel;
        public string Nom => ObjetBinded.Nom;
        /// <summary>
        /// The command is created on first access and then reused.
        /// </summary>
        public ICommand SelectionnerModeleCommand => _selectionnerModeleCommand ??= new DelegateCommand(SelectionnerModele);

        #endregion

        #region Méthodes

        private void SelectionnerModele()
        {
            // Only the source and the loaded flag are used. When the model is loaded but no source
            // is found, nothing is selected. The cursor is reset in every case.
            var (source, isCharged, _, _) = GetItemsDossierModele();

            if (!isCharged)
            {
                _builderVM.ManagerConfigurationVM.ChargerModele(ObjetBinded);
            }
            else if (source != null)
            {
                // The action is built from the entry's folder and model names and handed to the
                // undo/redo manager instead of being applied directly.
                var undoRedoChargerModele = new SelectSourceUndoAction(_builderVM.ReportVM, source, ObjetBinded.NomDossier, ObjetBinded.NomModele);
                _builderVM.UndoRedoManager.AjouterEtDo(undoRedoChargerModele);
                _builderVM.ManagerConfigurationVM.AfficherModeleCharger(ObjetBinded);
            }

            GalroVik.RUI.Helper.WindowHelper.SetCursorNull();
        }

        /// <summary>
        /// Server names are compared ignoring case. Folder and model names use ==, which is an
        /// ordinal, case-sensitive comparison.
        /// </summary>
        private bool ItemCharge(SourceProjetClientVM source) => string.Equals(source.NomServeur, ObjetBinded.NomServeur, StringComparison.OrdinalIgnoreCase);
        private bool ItemCharge(DossierPubliedVM dossierPublied) => dossierPublied.Nom == ObjetBinded.NomDossier;
        private bool ItemCharge(ModelePubliedVM modelePublied) => modelePublied.Nom == ObjetBinded.NomModele;
        #endregion


    }
}
