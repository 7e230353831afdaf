/*
 * A window that serves as its own view model. It raises PropertyChanged for derived classes and,
 * on activation, uses itself as DataContext if none was set.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using GalroVik.RUI.VueModele.Interface;

namespace GalroVik.RUI.Vue.Fenetres
{
    /// <summary>
    /// Window à ouvrir en mode modal
    /// </summary>
    public class FormVM : MyWindow, INotifyPropertyChanged, IVueModeleBaseDC
    {

        #region constructors
        public FormVM() { }
        #endregion

        #region properties
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// The Conditional attribute removes calls to this method from non-DEBUG builds. It looks
        /// the name up among the instance's properties and discards the result.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        private void VerifyPropertyName(string propertyName)
        {
            _ = TypeDescriptor.GetProperties(this)[propertyName];
        }
        protected void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        #endregion

        #region methods

        protected override void OnActivated(EventArgs args)
        {
            base.OnActivated(args);
            // Runs on every activation but assigns only while DataContext is null, so a
            // DataContext set earlier is kept.
            DataContext ??= this;
        }


        /// <summary>
        /// Empty virtual hook that derived windows can override.
        /// </summary>
        public virtual void OnFermer()
        {

        }


        #endregion
    }
}
