/*
 * Defines a lookless ContentControl whose default style, registered in the static constructor,
 * provides a toggle and a dropdown popup. When the template is applied, PART_PopupDropdown gets a
 * vertical offset of 1. Under the default AlignedDroite alignment, a callback then places it so
 * its right edge lines up with the button's; any other alignment uses plain Bottom placement. The
 * other dependency properties carry label text, upper-casing and open state for the template to
 * bind.
 */
namespace GalroVik.RUI.Composant
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using Helper;
    using System.Linq.Expressions;
    using MyCore.FW.Helper;

    [TemplatePart(Name = "PART_ToggleDropdown", Type = typeof(System.Windows.Controls.Primitives.ToggleButton))]
    [TemplatePart(Name = "PART_PopupDropdown", Type = typeof(System.Windows.Controls.Primitives.Popup))]
    public sealed class DropdownButton : ContentControl
    {
        /// <summary>
        /// Makes WPF look up the style keyed by DropdownButton instead of the one inherited from
        /// ContentControl.
        /// </summary>
        static DropdownButton()
        {
            // Attacher un style par défaut
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DropdownButton), new FrameworkPropertyMetadata(typeof(DropdownButton)));
        }

        #region ContentMenu ToolTip

        private Popup popupDropdown;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.popupDropdown = base.Template.FindName("PART_PopupDropdown", this) as Popup;
            if (this.popupDropdown != null)
            {
                this.popupDropdown.VerticalOffset = 1;
                // DropdownAlignment is read only here, so changing it later has no effect until
                // the template is applied again.
                if (this.DropdownAlignment == EnumDropdownAlignment.AlignedDroite)
                {
                    this.popupDropdown.Placement = PlacementMode.Custom;
                    this.popupDropdown.CustomPopupPlacementCallback = CustomPopupCallBackMethod;
                }
                else
                {
                    this.popupDropdown.Placement = PlacementMode.Bottom;
                }
            }
        }

        /// <summary>
        /// Returns a single candidate at x = target width minus popup width and y = target height.
        /// Example: a button 120 wide and 25 tall with a popup 200 wide gives (-80, 25), so the
        /// popup extends left from the button's right edge, just below it.
        /// </summary>
        private static CustomPopupPlacement[] CustomPopupCallBackMethod(Size popupSize, Size targetSize, Point offset)
        {
            return new[] { new CustomPopupPlacement(new Point(targetSize.Width - popupSize.Width, targetSize.Height), PopupPrimaryAxis.None) };
        }

        #endregion

        #region LibelleBouton

        /// <summary>
        /// Static initializers run in text order, so each name field is set before the
        /// DependencyProperty that registers with it just below.
        /// </summary>
        private static readonly string libelleBoutonNom =
            ReflexionHelper<DropdownButton>.GetNomMembreSansAjout(x => x.LibelleBouton);

        /// <summary>
        /// Permet de rentrer le text du bouton
        /// </summary>
        public static readonly DependencyProperty LibelleBoutonProperty =
            DependencyProperty.Register(libelleBoutonNom, typeof(string), typeof(DropdownButton),
                                        new UIPropertyMetadata(null));

        public string LibelleBouton
        {
            get { return (string)this.GetValue(DropdownButton.LibelleBoutonProperty); }
            set { this.SetValue(DropdownButton.LibelleBoutonProperty, value); }
        }

        #endregion LibelleBouton

        #region IsLibelleBoutonUpperCase

        private static readonly string isLibelleBoutonUpperCaseNom =
            ReflexionHelper<DropdownButton>.GetNomMembreSansAjout(x => x.IsLibelleBoutonUpperCase);

        public static readonly DependencyProperty IsLibelleBoutonUpperCaseProperty =
            DependencyProperty.Register(isLibelleBoutonUpperCaseNom, typeof(bool), typeof(DropdownButton),
                                        new UIPropertyMetadata(false));

        public bool IsLibelleBoutonUpperCase
        {
            get { return (bool)this.GetValue(DropdownButton.IsLibelleBoutonUpperCaseProperty); }
            set { this.SetValue(DropdownButton.IsLibelleBoutonUpperCaseProperty, value); }
        }

        #endregion

        #region DropdownAlignment

        private static readonly string dropdownAlignmentNom =
            ReflexionHelper<DropdownButton>.GetNomMembreSansAjout(x => x.DropdownAlignment);

        public static readonly DependencyProperty DropdownAlignmentProperty =
            DependencyProperty.Register(dropdownAlignmentNom, typeof(EnumDropdownAlignment), typeof(DropdownButton),
                                        new UIPropertyMetadata(EnumDropdownAlignment.AlignedDroite));

        public EnumDropdownAlignment DropdownAlignment
        {
            get { return (EnumDropdownAlignment)this.GetValue(DropdownButton.DropdownAlignmentProperty); }
            set { this.SetValue(DropdownButton.DropdownAlignmentProperty, value); }
        }

        #endregion DropdownAlignment

        #region IsDropDownOuvert

        private static readonly string isDropDownOuvertNom =
            ReflexionHelper<DropdownButton>.GetNomMembreSansAjout(x => x.IsDropDownOuvert);

        /// <summary>
        /// BindsTwoWayByDefault lets a plain binding on IsDropDownOuvert write the open state back
        /// to its source without Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty IsDropDownOuvertProperty =
            DependencyProperty.Register(isDropDownOuvertNom, typeof(bool), typeof(DropdownButton),
                new FrameworkPropertyMetadata(false) { BindsTwoWayByDefault = true });

        public bool IsDropDownOuvert
        {
            get { return (bool)this.GetValue(DropdownButton.IsDropDownOuvertProperty); }
            set { this.SetValue(DropdownButton.IsDropDownOuvertProperty, value); }
        }

        #endregion IsDropDownOuvert
    }
}
