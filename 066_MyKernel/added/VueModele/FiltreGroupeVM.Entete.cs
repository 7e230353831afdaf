using System;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.MyManager.Classe;
using MyKernel.RUI.UndoRedo;

namespace MyKernel.RUI.VueModele
{
    public sealed partial class FiltreGroupeVM
    {
        /// <summary>
        /// A user's rights filters, run on the server against the project's local data, whose full label starts with the header.
        /// </summary>
        public FiltreGroupeVM(FiltreGroupe objet, ManagerProjetClient manager, UndoRedoManager undoRedoManager, ISelecteur selecteur, Action updateNbreFiltres, Projet projet, string entête = "")
            : this(objet, manager, undoRedoManager, selecteur, updateNbreFiltres, projet, true, true, EnumTypeExecution.SYNCHRONIZE_LOCALY, entête)
        {
        }
    }
}
