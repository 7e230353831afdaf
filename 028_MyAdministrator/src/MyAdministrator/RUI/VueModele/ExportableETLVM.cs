/*
 * Wraps an ETL program as a flat checkable export item that starts unchecked and disabled. Every
 * assignment to IsChecked goes through SelectionETL. Checking the item enables it and checks it.
 * Unchecking either disables the item or leaves it enabled, depending on the items returned by
 * ghp(). Each change notifies the owning export view model and is forwarded to impacted
 * programmations.
 */
using GalroVik.RUI.VueModele;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using MyKernel.BI.BI.Classe;
using MyKernel.FW.ExtensionMethode;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele.Interface;
using MyMessenger.BI.BI.Interface;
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
using MyAdministrator.RPC.Client.Statics;
using MyAdministrator.RUI.VueModele.Factory.Contrat;
using MyKernel.RUI.VueModele.Regle;
using GalroVik.FW.Helper;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.Service.Factory;
using MyKernel.BI.BI.MyEnum;
using MyKernel.FW;
using MyMessenger.BI.BI.Enumerator;
using MyMessenger.RUI.Service.Extension;
using MyTranslation.FW;
using Environment = System.Environment;
namespace MyAdministrator.RUI.VueModele
{
    public sealed class ExportableETLVM : ExportableElementBaseVM<ProgrammeEtl>
    {
        private readonly ExportExtensionETLVM _exportETLVM;

        internal ExportableETLVM(ProgrammeEtl p, ExportExtensionETLVM exportETLVM) : base(p)
        {
            _exportETLVM = exportETLVM;
            // A new item is therefore unchecked and disabled, and the owner has already been
            // notified once.
            DesactiverSelection(true);
        }

        public override string ToString()
        {
            return Nom + " (" + Traduction.rs_ETL + ")";
        }

        public override bool IsChecked
        {
            get
            {
                return _IsChecked;
            }
            set
            {
                // Routing the setter here gives view bindings the same enable/disable and impact
                // handling as direct calls.
                SelectionETL(value);
            }
        }

        /// <summary>
        /// Writes the base state, which raises its notifications, then tells the owner.
        /// </summary>
        void AppliquerSelection(bool c)
        {
            base.IsChecked = c;
            _exportETLVM.NotifySelectionChanged();
        }

        public void SelectionETL(bool isChecked)
        {
            if (isChecked)
            {
                ActiverSelection();
            }
            else if (_exportETLVM.ExportExtensionDC.ModelesExtensionVM.ghp().All(this.IsAutreETL))
            {
                DesactiverSelection(true);
            }
            else
            {
                DesactiverSelection(false);
            }
            foreach (var impacted in Interaction.ItemsImpacteds)
            {
                if (impacted is ExportableProgrammationVM p)
                {
                    p.SelectionProgrammation(isChecked);
                }
            }
        }

        void DesactiverSelection(bool isDesable)
        {
            AppliquerSelection(false);
            if (isDesable)
            {
                this.IsEnabled = false;
            }
        }

        void ActiverSelection()
        {
            AppliquerSelection(true);
            this.IsEnabled = true;
        }

        /// <summary>
        /// Reference comparison, so only this exact instance counts as itself.
        /// </summary>
        bool IsAutreETL(ExportableETLVM d)
        {
            return d != this;
        }
    }
}
