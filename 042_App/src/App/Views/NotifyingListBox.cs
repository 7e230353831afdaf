/*
 * A ListBox that creates HighlightedListBoxItem containers built with itself as the argument and
 * carries the IsCompact, ColumnCount and RowCount dependency properties. Handlers added through
 * AddChangedHandler are kept in one multicast delegate. OnPropertyChanged invokes that delegate,
 * with the changed list box as the sender.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GalroVik.RUI.Vue.Helpers;
using System.Runtime.CompilerServices;

namespace App.Views
{
    internal sealed class NotifyingListBox : ListBox
    {
        /// <summary>
        /// This field holds the combined change handlers. It is null while none are registered, and
        /// it is only replaced through the compare-and-swap loops below.
        /// </summary>
        private EventHandler changedHandler;
        private static readonly string isCompactPropertyName;
        public static readonly DependencyProperty IsCompactProperty;
        private static readonly string columnCountPropertyName;
        public static readonly DependencyProperty ColumnCountProperty;
        private static readonly string rowCountPropertyName;
        public static readonly DependencyProperty RowCountProperty;

        #region Constructeur
        public NotifyingListBox()
        {

        }
        #endregion

        #region Event
        public void AddChangedHandler(EventHandler handler)
        {
            EventHandler previous;
            EventHandler current = this.changedHandler;
            do
            {
                previous = current;
                // Combine builds a new delegate from the snapshot. CompareExchange stores it only
                // if the field still holds that same snapshot; if another thread changed the field
                // in between, the loop retries with the value that thread stored, so neither
                // handler is lost.
                EventHandler value = (EventHandler)System.Delegate.Combine(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref this.changedHandler, value, previous);
            }
            while ((object)current != previous);
        }
        
        /// <summary>
        /// This uses the same retry loop as AddChangedHandler. Delegate.Remove drops the last
        /// occurrence of the handler, leaves the list unchanged when the handler is absent, and
        /// yields null when the only handler is removed.
        /// </summary>
        public void RemoveChangedHandler(EventHandler handler)
        {
            EventHandler previous;
            EventHandler current = this.changedHandler;
            do
            {
                previous = current;
                EventHandler value = (EventHandler)System.Delegate.Remove(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref this.changedHandler, value, previous);
            }
            while ((object)current != previous);
        }
        #endregion

        #region Méthodes
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new HighlightedListBoxItem(this);
        }
        #endregion

        #region Propriétés de dépendance

        public bool IsCompact
        {
            get { return (bool)GetValue(IsCompactProperty); }
            set { SetValue(IsCompactProperty, value); }
        }

        public int ColumnCount
        {
            get { return (int)GetValue(ColumnCountProperty); }
            set { SetValue(ColumnCountProperty, value); }
        }

        public int RowCount
        {
            get { return (int)GetValue(RowCountProperty); }
            set { SetValue(RowCountProperty, value); }
        }

        /// <summary>
        /// With no handlers registered, the null-conditional makes a change do nothing. Handlers
        /// receive a fresh, empty EventArgs, not the old and new values.
        /// </summary>
        private static void OnPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as NotifyingListBox).changedHandler?.Invoke(sender, new EventArgs());
        }
        #endregion

    }
}
