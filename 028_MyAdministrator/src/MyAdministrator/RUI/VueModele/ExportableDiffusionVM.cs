/*
 * Wraps a diffusion as a checkable node of an export tree and passes check changes on to related
 * items. The constructor recurses through a DiffusionGroupe, giving each child this node as parent
 * and the same export view model. For a DiffusionCenterBE it builds one relative-path rule per
 * diffused file and disables the node if any rule fails. Every change of check state ends in
 * SelectionDiffusion, which notifies the export view model and forwards the state to dependent and
 * impacted items.
 */
using GalroVik.RUI.VueModele;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using MyKernel.RUI.VueModele.Regle;
using MyMessenger.RUI.Service.Extension;
using MyMessenger.BI.BI.Classe;
using GalroVik.FW.Helper;
using GalroVik.RUI.Composant.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.FW.Interface;
using MyKernel.RUI.VueModele.Interface;
using MyMessenger.BI.BI.Interface;
using MyMessenger.RUI.Service;
using MyTranslation.FW;
using static MyMessenger.BI.BI.Helper.DiffusionGroupeExtensionHelper;
using GalroVik.RUI.Service.Interface;
using System.Diagnostics.CodeAnalysis;
using MyAdministrator.RUI.VueModele.Factory;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.Controles;
using MyCore.FW.Helper;
using MyKernel.RUI.Service.Interface;
using MyKernel.RUI.Service.Factory;
using System.Windows.Controls;
using MyMessenger.RUI.Controles.Vue;
using DevExpress.Xpf.Core;
using DevExpress.Mvvm.Native;
using MyAdministrator.RPC.Client.Statics;
using MyAdministrator.RUI.VueModele.Factory.Contrat;
using System.Linq.Expressions;
using GalroVik.RUI.Service.Factory;
using GalroVik.RUI.VueModele.Interface;

namespace MyAdministrator.RUI.VueModele
{
    public sealed class ExportableDiffusionVM : ExportableArbreBaseVM<DiffusionBase>
    {
        /// <summary>
        /// Owning export view model, shared by the whole tree and notified on each selection
        /// change.
        /// </summary>
        private readonly ExportExtensionDiffusionsVM _exportDiffusionVM;
        private readonly bool _isDiffusionPublique;

        /// <summary>
        /// One rule per file of a DiffusionCenterBE, in file order; empty for other diffusions, in
        /// which case AllRegleRespected returns true.
        /// </summary>
        public List<RegleCheminRelatif> RegleCheminRelatifFichiers { get; } = new List<RegleCheminRelatif>();

        public ExportableDiffusionVM(DiffusionBase diffusion, ExportableDiffusionVM parent, ExportExtensionDiffusionsVM exportDiffusionVM) : base(diffusion, parent)
        {
            _exportDiffusionVM = exportDiffusionVM;
            if (diffusion is DiffusionCenterBE cen)
            {
                _isDiffusionPublique = cen.IsDiffusionPublic;
                foreach (var fichier in cen.ListeFichierDiffused)
                {
                    // Each lambda captures its own iteration's file, so each rule checks its own
                    // file's absolute path.
                    var regleRelative = new RegleCheminRelatif(() => fichier.CheminAbsolu);
                    regleRelative.Verifier();
                    if (!regleRelative.IsRespected)
                    {
                        // One failing file is enough to disable the node; the remaining files are
                        // still verified and their rules kept.
                        IsEnabled = false;
                    }
                    RegleCheminRelatifFichiers.Add(regleRelative);
                }
            }
            if (diffusion is DiffusionGroupe gro)
            {
                Liste.AddRange(from d in gro.Liste select new ExportableDiffusionVM(d, this,exportDiffusionVM));
                // This assignment goes through the overriding setter below.
                IsChecked = true;
            }
            else
            {
                // A non-group node starts checked only when every file rule holds; with two files,
                // one of them failing, it starts unchecked and disabled.
                SelectionDiffusion(AllRegleRespected());
            }
        }

        internal bool AllRegleRespected()
        {
            return RegleCheminRelatifFichiers.All(v => v.IsRespected);
        }

        public bool IsDiffusionPublique => _isDiffusionPublique;

        public override bool? IsChecked
        {
            get => _IsChecked;
            set
            {
                // A folder stores the value in the base, then pushes any non-null result to its
                // enabled children only, so disabled children keep their state; any other node
                // goes straight to SelectionDiffusion.
                if (IsDossier)
                {
                    base.IsChecked = value;
                    if (base.IsChecked is not null)
                    {
                        Liste.OfType<ExportableDiffusionVM>().Where(v => v.IsEnabled).ForEach(d => d.SelectionDiffusion(base.IsChecked.Value));
                    }
                }
                else
                {
                    SelectionDiffusion(value.Value);
                }
            }
        }

        public override string ToString()
        {
            return Nom + " (" + Traduction.rs_Diffusion + ")";
        }

        /// <summary>
        /// Stores the state and notifies the owner. Dependent project items then get it through
        /// ApplyCheckState, passing false as the second argument. Impacted programmations and user
        /// groups get it through their own selection methods, and other item kinds are skipped.
        /// </summary>
        public void SelectionDiffusion(bool isChecked)
        {
            base.IsChecked = isChecked;
            _exportDiffusionVM.NotifySelectionChanged();

            foreach (var imact in Interaction.ItemsDependents)
            {
                if (imact is ExportableItemProjetVM ic)
                {
                    ic.ApplyCheckState(isChecked, false);
                }
            }
            foreach (var impacted in Interaction.ItemsImpacteds)
            {
                if (impacted is ExportableProgrammationVM p)
                {
                    p.SelectionProgrammation(isChecked);
                }
                if (impacted is ExportableUtilisateurGroupeVM u)
                {
                    u.SelectionGroupe(isChecked);
                }
            }
        }
    }
}
