/*
 * Journal window whose data context is the given IJournalOwnerDC. It is assigned on the first
 * activation rather than in the constructor.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using GalroVik.RUI.Vue.Fenetres;
using MyKernel.RUI.VueModele.Interface;

namespace IxbeRix.RUI.Vue.Fenetres
{
    /// <summary>
    /// Interaction logic for FormJournal.xaml
    /// </summary>
    public sealed partial class FormJournal : MyWindow
    {
        private readonly IJournalOwnerDC _journalOwnerDC;

        public FormJournal(IJournalOwnerDC journalOwnerDC)
        {
            _journalOwnerDC = journalOwnerDC;
            InitializeComponent();
        }

        public override string NomUniquePourSizeForm => "64B092-6F63-46b3-B309-E8315369B3B5";

        protected override void OnActivated(EventArgs args)
        {
            base.OnActivated(args);
            // Only a null context is replaced, so later activations keep whatever context is
            // already set.
            if (this.DataContext == null)
            {
                this.DataContext = this._journalOwnerDC;
            }
        }
    }
}
