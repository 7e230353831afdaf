/*
 * Drives a round button that opens a popup of colour swatches. After the template is applied, it
 * finds the button and the popup by their part names. Once the popup has loaded, it hooks the
 * popup's Opened and Closed events so the button's IsActif flag follows the popup state. A static
 * change handler for the selected swatch moves the IsSelected flag from the old swatch view model
 * to the new one, hides the button's pictogram and, if the popup is open, sets IsSelecteurOuvert
 * to false. The popup handlers, that change handler and the IsContourCircleIconBackground setter
 * all use the circle button field, so they rely on OnApplyTemplate having run first.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using GalroVik.RUI.Composant;

namespace Dialogs
{
	internal sealed class ColorSwatchSelector : ContentControl
	{
		private CustomPopup customPopup;
		
		private MyIconCircleButton circleButton;
		
		private static readonly string nomPropriete;
		
		public static readonly DependencyProperty CircleSizeProperty;
		
		public static readonly DependencyProperty IsSelecteurOuvertProperty;
		
		public static readonly DependencyProperty SelectedColorProperty;
		
		public static readonly DependencyProperty ListCouleursNuancierProperty;
		
		public static readonly DependencyProperty IsContourCircleIconBackgroundProperty;
		
		public static readonly DependencyProperty NomDeliveryProperty;
		
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// Both part lookups use 'as', so a missing or differently typed part leaves
			// circleButton or customPopup null instead of throwing.
			SetCircleButton(GetTemplateChild(ConfigStore.zt(1897958568)) as MyIconCircleButton);
			customPopup = (GetTemplateChild(ConfigStore.zt(1897958732)) as CustomPopup);
			// Opened and Closed are not hooked here but from PopupLoaded, using that event's
			// sender as the popup.
			if (customPopup != null)
			{
				customPopup.PopupLoaded += OnPopupLoaded;
			}
		}
		
		[SuppressMessage("Style", "IDE0060:Supprimer le paramètre inutilisé")]
		private void OnPopupLoaded(object? sender, EventArgs e)
		{
			// Only a WPF Popup sender gets the Opened and Closed handlers; any other sender is
			// ignored.
			if (!(sender is System.Windows.Controls.Primitives.Popup popup))
			{
				return;
			}
			popup.Opened += OnPopupOpened;
			popup.Closed += OnPopupClosed;
		}
		
		private MyIconCircleButton GetCircleButton()
		{
			return circleButton;
		}
		
		private void SetCircleButton(MyIconCircleButton value)
		{
			circleButton = value;
		}
		
		public double CircleSize
		{
			get
			{
				return (double)GetValue(ColorSwatchSelector.CircleSizeProperty);
			}
			set
			{
				SetValue(ColorSwatchSelector.CircleSizeProperty, value);
			}
		}
		
		public bool IsSelecteurOuvert
		{
			get
			{
				return (bool)GetValue(IsSelecteurOuvertProperty);
			}
			set
			{
				SetValue(IsSelecteurOuvertProperty, value);
			}
		}

		[SuppressMessage("Style", "IDE0060:Supprimer le paramètre inutilisé")]
		private static void OnSelectedColorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			// The old swatch is unflagged first, so moving the selection from swatch A to swatch B
			// leaves A with IsSelected false and B with true.
			if (e.OldValue is MyPage.RUI.VueModele.CouleurNuancierVM couleurNuancierVM)
			{
				couleurNuancierVM.IsSelected = false;
			}
			// A null new value, meaning the selection was cleared, stops here after the old swatch
			// is unflagged, and the button and popup are left untouched.
			if (!(e.NewValue is MyPage.RUI.VueModele.CouleurNuancierVM couleurNuancierVM2))
			{
				return;
			}
			couleurNuancierVM2.IsSelected = true;
			if (!(sender is ColorSwatchSelector selector))
			{
				return;
			}
			CustomPopup popup = selector.customPopup;
			// Before the template is applied there is no popup, so the swatch flags still change
			// but the button and popup state stay as they are.
			if (popup == null)
			{
				return;
			}
			selector.GetCircleButton().IsPictogramVisible = false;
			// Choosing a swatch while the popup is open sets IsSelecteurOuvert to false; when the
			// popup is closed, the flag is left alone.
			if (popup.IsOpen)
			{
				selector.IsSelecteurOuvert = false;
			}
		}
		
		public MyPage.RUI.VueModele.CouleurNuancierVM SelectedCouleurNuancierVM
		{
			get
			{
				return (MyPage.RUI.VueModele.CouleurNuancierVM)GetValue(SelectedColorProperty);
			}
			set
			{
				SetValue(SelectedColorProperty, value);
			}
		}
		
		public IEnumerable ListCouleursNuancier
		{
			get
			{
				return (IEnumerable)GetValue(ListCouleursNuancierProperty);
			}
			set
			{
				SetValue(ListCouleursNuancierProperty, value);
			}
		}
		
		public bool IsContourCircleIconBackground
		{
			get
			{
				return (bool)GetValue(IsContourCircleIconBackgroundProperty);
			}
			set
			{
				// The value reaches the circle button only when it is set through this CLR setter;
				// a binding or style that writes the dependency property directly skips the button
				// update.
				GetCircleButton().IsContourCircleIconBackground = value;
				SetValue(IsContourCircleIconBackgroundProperty, value);
			}
		}
		
		public string NomDelivery
		{
			get
			{
				return (string)GetValue(NomDeliveryProperty);
			}
			set
			{
				SetValue(NomDeliveryProperty, value);
			}
		}
		
		[SuppressMessage("Style", "IDE0060:Supprimer le paramètre inutilisé")]
		private void OnPopupOpened(object? sender, EventArgs e)
		{
			// The button is marked active while the swatch popup is shown, and OnPopupClosed
			// clears the mark.
			GetCircleButton().IsActif = true;
		}
		[SuppressMessage("Style", "IDE0060:Supprimer le paramètre inutilisé")]
		private void OnPopupClosed(object? sender, EventArgs e)
		{
			GetCircleButton().IsActif = false;
		}
	}
}
