/*
 * Supplies attached properties that let a PasswordBox report its password length and carry a
 * watermark text and brush. Setting IsMonitoring to true on a PasswordBox subscribes a handler to
 * PasswordChanged that copies Password.Length into PasswordLength, and setting it back to false
 * removes the handler. Filigrane and ForegroundFiligrane are plain stored values with defaults and
 * no callbacks, read by whatever style or template uses them. All members are static; the values
 * themselves live on the target element.
 */
namespace GalroVik.RUI.Composant
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;

	using MyTranslation.FW;

	public sealed class PasswordBoxFiligrane : DependencyObject
	{
		#region constructor
		public PasswordBoxFiligrane()
			: base()
		{
		}

		static PasswordBoxFiligrane()
		{
			#region IsMonitoringProperty
			IsMonitoringProperty = DependencyProperty.RegisterAttached("IsMonitoring", typeof(bool), typeof(PasswordBoxFiligrane),
				new UIPropertyMetadata(false, OnIsMonitoringChanged));
			#endregion IsMonitoringProperty

			#region PasswordLengthProperty
			// Starts at 0 and changes only on a PasswordChanged event, so a box monitored after
			// its password was set reports 0 until the next edit.
			PasswordLengthProperty = DependencyProperty.RegisterAttached("PasswordLength", typeof(int), typeof(PasswordBoxFiligrane),
				new UIPropertyMetadata(0));
			#endregion PasswordLengthProperty

			#region FiligraneProperty
			// The default text is the Traduction.rs_MotdePasse resource, read once when the type
			// initializes.
			FiligraneProperty = DependencyProperty.RegisterAttached("Filigrane", typeof(string), typeof(PasswordBoxFiligrane),
				new PropertyMetadata(Traduction.rs_MotdePasse));
			#endregion FiligraneProperty

			#region ForegroundFiligraneProperty
			// This single default brush instance is shared by every element that doesn't set its
			// own.
			ForegroundFiligraneProperty = DependencyProperty.RegisterAttached("ForegroundFiligrane", typeof(SolidColorBrush), typeof(PasswordBoxFiligrane),
				new PropertyMetadata(new SolidColorBrush(Color.FromRgb(218, 218, 218))));
			#endregion ForegroundFiligraneProperty
		}
		#endregion

		#region IsMonitoring
		public static readonly DependencyProperty IsMonitoringProperty;

		public static bool GetIsMonitoring(DependencyObject obj)
		{
			return (bool)obj.GetValue(IsMonitoringProperty);
		}

		public static void SetIsMonitoring(DependencyObject obj, bool value)
		{
			obj.SetValue(IsMonitoringProperty, value);
		}
		#endregion

		#region PasswordLength
		public static readonly DependencyProperty PasswordLengthProperty;

		public static int GetPasswordLength(DependencyObject obj)
		{
			return (int)obj.GetValue(PasswordLengthProperty);
		}

		public static void SetPasswordLength(DependencyObject obj, int value)
		{
			obj.SetValue(PasswordLengthProperty, value);
		}
		#endregion

		#region Filigrane
		public static readonly DependencyProperty FiligraneProperty;

		public static void SetFiligrane(DependencyObject element, string value)
		{
			element.SetValue(PasswordBoxFiligrane.FiligraneProperty, value);
		}

		public static string GetFiligrane(DependencyObject element)
		{
			return (string)element.GetValue(PasswordBoxFiligrane.FiligraneProperty);
		}
		#endregion

		#region ForegroundFiligrane
		public static readonly DependencyProperty ForegroundFiligraneProperty;

		public static void SetForegroundFiligrane(DependencyObject element, SolidColorBrush value)
		{
			element.SetValue(PasswordBoxFiligrane.ForegroundFiligraneProperty, value);
		}

		public static SolidColorBrush GetForegroundFiligrane(DependencyObject element)
		{
			return (SolidColorBrush)element.GetValue(PasswordBoxFiligrane.ForegroundFiligraneProperty);
		}
		#endregion

		#region Methodes
		/// <summary>
		/// The callback fires only when the value actually changes, so setting true again doesn't
		/// subscribe twice; targets other than PasswordBox are ignored.
		/// </summary>
		private static void OnIsMonitoringChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			PasswordBox pwdBox = sender as PasswordBox;
			if (pwdBox != null)
			{
				if ((bool)e.NewValue)
				{
					pwdBox.PasswordChanged += PasswordBox_PasswordChanged;
				}
				else
				{
					pwdBox.PasswordChanged -= PasswordBox_PasswordChanged;
				}
			}
		}

		/// <summary>
		/// Only the count is stored, never the text; unlike Password, PasswordLength is a
		/// dependency property and can be bound or used in a trigger.
		/// </summary>
		private static void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
		{
			PasswordBox pwdBox = sender as PasswordBox;
			if (pwdBox != null)
			{
				PasswordBoxFiligrane.SetPasswordLength(pwdBox, pwdBox.Password.Length);
			}
		}
		#endregion Methodes
	}
}
