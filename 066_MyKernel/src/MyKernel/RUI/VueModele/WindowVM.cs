/*
 * Acts as a view model for a WPF Window. It exposes a title made of the window's title and the
 * element that had focus when the model was built. It also exposes a text describing focus events
 * on that element. The constructor captures that element once through FocusManager.
 * HookFocusEvents subscribes to its keyboard focus and mouse capture events, and UnhookFocusEvents
 * removes the same handlers. Each handler rewrites FocusedElement, which raises a change
 * notification under a name computed in the static constructor.
 */
using System;
using System.Linq.Expressions;
using Expression = System.Linq.Expressions.Expression;
using System.Windows;
using System.Windows.Input;

using GalroVik.RUI.VueModele.Interface;
using MyCore.FW.Helper;
using GalroVik.FW.Enum;
using GalroVik.RUI.Resource;

namespace MyKernel.RUI.VueModele
{
    public sealed class WindowVM : SelectedBaseVM<Window>
    {
        private readonly IInputElement focusedElement;
        private string focusElement;
        private static readonly string FocusElementPropertyName;

        internal WindowVM(Window window, ISelecteur selecteur) : base(window, selecteur)
        {
            // Read only here, so later focus changes never alter this element or Titre.
            focusedElement = FocusManager.GetFocusedElement(ObjetBinded);
        }

        static WindowVM()
        {
            ParameterExpression parameter = Expression.Parameter(typeof(WindowVM), "p");
            // Builds the expression p => p.FocusedElement from the getter found by reflection and
            // asks ReflexionHelper for the member name used in notifications.
            FocusElementPropertyName = ReflexionHelper<WindowVM>.GetNomMembreAvecAjout(Expression.Lambda<Func<WindowVM, string>>(Expression.Property(parameter, typeof(WindowVM).GetMethod(General.Get+nameof(FocusedElement))), parameter));
        }

        public string Titre
        {
            // Example: title Client with a focused element whose ToString gives X yields Client
            // (X), while a null element yields just Client.
            get {return ObjetBinded.Title + (focusedElement != null ? string.Format(" ({0})", focusedElement) : string.Empty);}
        }

        public string FocusedElement
        {
            get
            {
                return focusElement;
            }

            set
            {
                focusElement = value;
                // Every assignment notifies, so each handler's successive += steps raise one
                // notification per step with partial text.
                OnPropertyChanged(FocusElementPropertyName);
            }
        }

        internal void HookFocusEvents()
        {
            // The element is null when nothing had focus at construction, and then hooking does
            // nothing.
            if (focusedElement != null)
            {
                focusedElement.GotKeyboardFocus += GotFocus;
                focusedElement.GotMouseCapture += GotFocus;
            }
        }

        /// <summary>
        /// Handles mouse capture, and the overload is picked by the event's argument type.
        /// </summary>
        private void GotFocus(object sender, MouseEventArgs e)
        {
            FocusedElement = "Focus : Souris" + Environment.NewLine;
            FocusedElement += sender.ToString();
        }

        internal void UnhookFocusEvents()
        {
            if (focusedElement != null)
            {
                focusedElement.GotKeyboardFocus -= GotFocus;
                focusedElement.GotMouseCapture -= GotFocus;
            }
        }

        /// <summary>
        /// Handles keyboard focus, listing the old and new focus from the event arguments.
        /// </summary>
        private void GotFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            FocusedElement = "Focus : Clavier" + Environment.NewLine;
            FocusedElement += "Ancien focus : " + e.OldFocus + Environment.NewLine;
            FocusedElement += "Nouveau focus : " + e.NewFocus;
        }
    }
}
