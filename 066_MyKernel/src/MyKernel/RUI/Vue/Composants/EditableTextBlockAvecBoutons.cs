using System;
using System.Linq.Expressions;
using Expression = System.Linq.Expressions.Expression;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using MyTranslation.FW;

namespace MyKernel.RUI.Vue.Composants
{
    /// <summary>
    /// Composant EditableTextBlockAvecBoutons affiche un TextBlock avec ses 2 boutons : renommer et supprimer
    /// </summary>
    [TemplatePart(Name = "PART_EditableTextBlock", Type = typeof(EditableTextBlock))]
    [TemplatePart(Name = "PART_BoutonEdition", Type = typeof(Button))]
    [TemplatePart(Name = "PART_BoutonSupprimer", Type = typeof(Button))]
    [TemplatePart(Name = "PART_Border", Type = typeof(Border))]
    [TemplatePart(Name = "PART_ContextMenu", Type = typeof(ContextMenu))]
    public sealed class EditableTextBlockAvecBoutons : Control
    {
        #region fields
        private EditableTextBlock m_EditableTextBlock;
        private Button m_BoutonSupprimer;
        private ContextMenu m_ContextMenu;
        private bool m_IsDesactiverEditionAuClicSurTextBlock;
        private static readonly string m_NomAppliquerRenommageCommand;
        #endregion //fields

        #region constructors
        /// <summary>
        /// Constructeur statique
        /// </summary>
        static EditableTextBlockAvecBoutons()
        {
            // Each property name is read from a lambda over its getter rather than written as a
            // literal. Renaming a CLR wrapper therefore renames the registered property too. The
            // getter must exist, or the static constructor fails when the type is first used.
            ParameterExpression param;
            // affectation
            param = Expression.Parameter(typeof(EditableTextBlockAvecBoutons), "info");
            // The text property is two-way by default and pushes to its source on every keystroke.
            // Its change callback is the tooltip refresh, so the automatic tooltip follows the
            // text as it changes.
            TexteModifiableProperty = DependencyProperty.Register(ReflexionHelper<EditableTextBlockAvecBoutons>.GetNomMembreSansAjout(Expression.Lambda<Func<EditableTextBlockAvecBoutons, string>>(Expression.Property(param, typeof(EditableTextBlockAvecBoutons).GetMethod("get_TexteModifiable")), param)), typeof(string), typeof(EditableTextBlockAvecBoutons), new FrameworkPropertyMetadata(IsToolTipAutomatiquePropertyChanged) { BindsTwoWayByDefault = true, DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            param = Expression.Parameter(typeof(EditableTextBlockAvecBoutons), "info");
            // Edit mode binds two-way by default, so leaving edit mode inside the template can
            // flow back to the view model.
            IsEnEditionProperty = DependencyProperty.Register(ReflexionHelper<EditableTextBlockAvecBoutons>.GetNomMembreSansAjout(Expression.Lambda<Func<EditableTextBlockAvecBoutons, bool>>(Expression.Property(param, typeof(EditableTextBlockAvecBoutons).GetMethod("get_IsEnEdition")), param)), typeof(bool), typeof(EditableTextBlockAvecBoutons), new FrameworkPropertyMetadata(false) { BindsTwoWayByDefault = true });
            param = Expression.Parameter(typeof(EditableTextBlockAvecBoutons), "info");
            NomEnCoursRenommageProperty = DependencyProperty.Register(ReflexionHelper<EditableTextBlockAvecBoutons>.GetNomMembreSansAjout(Expression.Lambda<Func<EditableTextBlockAvecBoutons, string>>(Expression.Property(param, typeof(EditableTextBlockAvecBoutons).GetMethod("get_NomEnCoursRenommage")), param)), typeof(string), typeof(EditableTextBlockAvecBoutons), new UIPropertyMetadata(null));
            param = Expression.Parameter(typeof(EditableTextBlockAvecBoutons), "info");
            // Only the name of the inner rename command is kept here, not a dependency property.
            // OnApplyTemplate uses this name as a binding path.
            m_NomAppliquerRenommageCommand = ReflexionHelper<EditableTextBlockAvecBoutons>.GetNomMembreSansAjout(Expression.Lambda<Func<EditableTextBlockAvecBoutons, ICommand>>(Expression.Property(param, typeof(EditableTextBlockAvecBoutons).GetMethod("get_InnerAppliquerRenommageCommand")), param));
            param = Expression.Parameter(typeof(EditableTextBlockAvecBoutons), "info");
            SupprimerCommandProperty = DependencyProperty.Register(ReflexionHelper<EditableTextBlockAvecBoutons>.GetNomMembreSansAjout(Expression.Lambda<Func<EditableTextBlockAvecBoutons, ICommand>>(Expression.Property(param, typeof(EditableTextBlockAvecBoutons).GetMethod("get_SupprimerCommand")), param)), typeof(ICommand), typeof(EditableTextBlockAvecBoutons), new UIPropertyMetadata(null));
            param = Expression.Parameter(typeof(EditableTextBlockAvecBoutons), "info");
            DupliquerCommandProperty = DependencyProperty.Register(ReflexionHelper<EditableTextBlockAvecBoutons>.GetNomMembreSansAjout(Expression.Lambda<Func<EditableTextBlockAvecBoutons, ICommand>>(Expression.Property(param, typeof(EditableTextBlockAvecBoutons).GetMethod("get_DupliquerCommand")), param)), typeof(ICommand), typeof(EditableTextBlockAvecBoutons), new UIPropertyMetadata(null));
            param = Expression.Parameter(typeof(EditableTextBlockAvecBoutons), "info");
            EditerCommandProperty = DependencyProperty.Register(ReflexionHelper<EditableTextBlockAvecBoutons>.GetNomMembreSansAjout(Expression.Lambda<Func<EditableTextBlockAvecBoutons, ICommand>>(Expression.Property(param, typeof(EditableTextBlockAvecBoutons).GetMethod("get_EditerCommand")), param)), typeof(ICommand), typeof(EditableTextBlockAvecBoutons), new UIPropertyMetadata(null));
            param = Expression.Parameter(typeof(EditableTextBlockAvecBoutons), "info");
            SupprimerCommandParameterProperty = DependencyProperty.Register(ReflexionHelper<EditableTextBlockAvecBoutons>.GetNomMembreSansAjout(Expression.Lambda<Func<EditableTextBlockAvecBoutons, object>>(Expression.Property(param, typeof(EditableTextBlockAvecBoutons).GetMethod("get_SupprimerCommandParameter")), param)), typeof(object), typeof(EditableTextBlockAvecBoutons), new UIPropertyMetadata(null));
            // filigrane
            param = Expression.Parameter(typeof(EditableTextBlockAvecBoutons), "info");
            FiligraneProperty = DependencyProperty.Register(ReflexionHelper<EditableTextBlockAvecBoutons>.GetNomMembreSansAjout(Expression.Lambda<Func<EditableTextBlockAvecBoutons, string>>(Expression.Property(param, typeof(EditableTextBlockAvecBoutons).GetMethod("get_Filigrane")), param)), typeof(string), typeof(EditableTextBlockAvecBoutons), new UIPropertyMetadata(null));
            // Est-ce que l'edition est possible au passage en focus
            param = Expression.Parameter(typeof(EditableTextBlockAvecBoutons), "info");
            IsPasserEnEditionAuFocusProperty = DependencyProperty.Register(ReflexionHelper<EditableTextBlockAvecBoutons>.GetNomMembreSansAjout(Expression.Lambda<Func<EditableTextBlockAvecBoutons, bool>>(Expression.Property(param, typeof(EditableTextBlockAvecBoutons).GetMethod("get_IsPasserEnEditionAuFocus")), param)), typeof(bool), typeof(EditableTextBlockAvecBoutons), new UIPropertyMetadata(true));
            param = Expression.Parameter(typeof(EditableTextBlockAvecBoutons), "info");
            // The tooltip is recomputed when automatic mode is switched on. Switching it off
            // leaves the last computed tooltip in place, because the handler then does nothing.
            IsToolTipAutomatiqueProperty = DependencyProperty.Register(ReflexionHelper<EditableTextBlockAvecBoutons>.GetNomMembreSansAjout(Expression.Lambda<Func<EditableTextBlockAvecBoutons, bool>>(Expression.Property(param, typeof(EditableTextBlockAvecBoutons).GetMethod("get_IsToolTipAutomatique")), param)), typeof(bool), typeof(EditableTextBlockAvecBoutons), new UIPropertyMetadata(true, IsToolTipAutomatiquePropertyChanged));
            param = Expression.Parameter(typeof(EditableTextBlockAvecBoutons), "info");
            // The disabled tooltip defaults to the translated "not modifiable" text. Changing it
            // rebuilds the tooltip right away.
            ToolTipOnDisabledProperty = DependencyProperty.Register(ReflexionHelper<EditableTextBlockAvecBoutons>.GetNomMembreSansAjout(Expression.Lambda<Func<EditableTextBlockAvecBoutons, object>>(Expression.Property(param, typeof(EditableTextBlockAvecBoutons).GetMethod("get_ToolTipOnDisabled")), param)), typeof(object), typeof(EditableTextBlockAvecBoutons), new UIPropertyMetadata(Traduction.rs_NonModifiable, IsToolTipAutomatiquePropertyChanged));

            // création de la structure
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EditableTextBlockAvecBoutons), new FrameworkPropertyMetadata(typeof(EditableTextBlockAvecBoutons)));
        }

        /// <summary>
        /// Constructeur
        /// </summary>
        public EditableTextBlockAvecBoutons()
        {
            // gestion des evenements
            IsEnabledChanged += EditableTextBlockAvecBoutons_IsEnabledChanged;
        }
        #endregion //constructors

        #region public properties
        /// <summary>
        /// Le bouton qui correspond à la suppression
        /// </summary>
        public Button BoutonSupprimer { get { return m_BoutonSupprimer; } }
        #endregion //public properties

        #region public methods
        /// <summary>
        /// On récupère les différents éléments du template
        /// </summary>
        public override void OnApplyTemplate()
        {
            // remontée
            base.OnApplyTemplate();

            // récupération des éléments
            m_EditableTextBlock = Template.FindName("PART_EditableTextBlock", this) as EditableTextBlock;
            m_ContextMenu = Template.FindName("PART_ContextMenu", this) as ContextMenu;
            m_BoutonSupprimer = Template.FindName("PART_BoutonSupprimer", this) as Button;
            // The border is looked up whatever its type. Its context-menu filter is hooked only
            // when both a ContextMenu part and a Border part are present.
            var oBorder = Template.FindName("PART_Border", this);
            if (m_ContextMenu != null)
            {
                var oBorderContext = oBorder as Border;
                if (oBorderContext != null)
                {
                    // The handler is added each time the template is applied. A template applied
                    // again to the same border would add it a second time.
                    oBorderContext.ContextMenuOpening += oBorderContext_ContextMenuOpening;
                }
            }

            // est-ce que l'edition est activée
            if (m_EditableTextBlock == null || m_BoutonSupprimer == null)
            {
                // The text block and delete button are required parts. Other code uses them
                // without null checks, such as BoutonSupprimer in OnGotFocus.
                throw new InterneException("Erreur d'integryte de la dll");
            }
            // This flag is read only when the template is applied. It must be set before then, for
            // example in XAML, to have any effect.
            if (!IsDesactiverEditionAuClicSurTextBlock)
            {
                // Clicking the text runs EditerCommand, either the default one or one supplied
                // from outside.
                m_EditableTextBlock.MouseUp += m_EditableTextBlock_MouseUp;
            }

            // affectation des commandes
            m_EditableTextBlock.SetBinding(EditableTextBlock.CommandProperty, new Binding() { Source = this, Path = new PropertyPath(m_NomAppliquerRenommageCommand) });
            // commande d'édition par défaut
            if (EditerCommand == null)
            {
                // A command supplied through binding or XAML before the template is applied is
                // kept. The default one is created only when none is set.
                EditerCommand = InitialiserEditerCommand();
            }
        }
        #endregion //public methods

        #region HandlerPropertys
        /// <summary>
        /// Gestion du focus
        /// </summary>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            // remontée
            base.OnGotFocus(e);

            // on passe en mode édition à la condition que pas de la souris on est pas sur le bouton supprimer et que le bouton est bien active
            if (IsPasserEnEditionAuFocus && !BoutonSupprimer.IsMouseOver && IsEnabled)
            {
                // Entering edit mode on focus is skipped when the mouse is over the delete button.
                // This lets a click on delete take focus without opening the editor first.
                IsEnEdition = true;
            }
        }

        /// <summary>
        /// Est-ce que l'edition est desactivée au clic sur le textblock
        /// </summary>
        public Boolean IsDesactiverEditionAuClicSurTextBlock { get { return m_IsDesactiverEditionAuClicSurTextBlock; } set { m_IsDesactiverEditionAuClicSurTextBlock = value; } }

        /// <summary>
        /// Le libelle modifiable
        /// </summary>
        public String TexteModifiable { get => (string)GetValue(TexteModifiableProperty); set => SetValue(TexteModifiableProperty, value); }
        /// <summary>
        /// Est-ce que l'on est en mode edition
        /// </summary>
        public Boolean IsEnEdition { get => (bool)GetValue(IsEnEditionProperty); set => SetValue(IsEnEditionProperty, value); }
        /// <summary>
        /// Le libelle d'édtion en cours de renommage
        /// </summary>
        public String NomEnCoursRenommage { get => (string)GetValue(NomEnCoursRenommageProperty); set => SetValue(NomEnCoursRenommageProperty, value); }
        /// <summary>
        /// The rename command is created lazily once and reused, so the binding set in
        /// OnApplyTemplate always sees the same instance.
        /// </summary>
        private ICommand m_AppliquerRenommageCommand;
        /// <summary>
        /// La commande d'appiquer le renommage
        /// </summary>
        public ICommand InnerAppliquerRenommageCommand => m_AppliquerRenommageCommand ??= new DelegateCommand(AppliquerRenommageExecute);
        // les commandes
        /// <summary>
        /// La commande de suppression
        /// </summary>
        public ICommand SupprimerCommand { get => (ICommand)GetValue(SupprimerCommandProperty); set => SetValue(SupprimerCommandProperty, value); }
        /// <summary>
        /// La commande de dupliquer
        /// </summary>
        public ICommand DupliquerCommand { get => (ICommand)GetValue(DupliquerCommandProperty); set => SetValue(DupliquerCommandProperty, value); }
        /// <summary>
        /// La commande d'édition
        /// </summary>
        public ICommand EditerCommand { get => (ICommand)GetValue(EditerCommandProperty); set => SetValue(EditerCommandProperty, value); }
        /// <summary>
        /// Le paramètre de la commande de suppression
        /// </summary>
        public Object SupprimerCommandParameter { get => (object)GetValue(SupprimerCommandParameterProperty); set => SetValue(SupprimerCommandParameterProperty, value); }
        /// <summary>
        /// Le filigrane
        /// </summary>
        public String Filigrane { get => (string)GetValue(FiligraneProperty); set => SetValue(FiligraneProperty, value); }
        /// <summary>
        /// lorsqu'on passe en focus on passe automatiquement en edition
        /// </summary>
        public bool IsPasserEnEditionAuFocus { get => (bool)GetValue(IsPasserEnEditionAuFocusProperty); set => SetValue(IsPasserEnEditionAuFocusProperty, value); }
        //tool tip
        /// <summary>
        /// Est-ce que le tool tip est automatique
        /// </summary>
        public bool IsToolTipAutomatique { get => (bool)GetValue(IsToolTipAutomatiqueProperty); set => SetValue(IsToolTipAutomatiqueProperty, value); }
        /// <summary>
        /// Tool tip lorsque le contrôle est désactive
        /// </summary>
        public object ToolTipOnDisabled { get => GetValue(ToolTipOnDisabledProperty); set => SetValue(ToolTipOnDisabledProperty, value); }
        // Libelle
        /// <summary>
        /// La propriété de dépendance contenant le texte à afficher
        /// </summary>
        public static readonly DependencyProperty TexteModifiableProperty;
        /// <summary>
        /// La propriété de dépendance de l'affichage du Mode édition
        /// </summary>
        public static readonly DependencyProperty IsEnEditionProperty;
        /// <summary>
        /// La propriété de dépendance contenant le texte à afficher en edition
        /// </summary>
        public static readonly DependencyProperty NomEnCoursRenommageProperty;
        /// <summary>
        /// La propriété de dépendance contenant la commande permettant de supprimer
        /// </summary>
        public static readonly DependencyProperty SupprimerCommandProperty;
        /// <summary>
        /// La propriété de dépendance contenant la commande permettant de dupliquer.
        /// </summary>
        public static readonly DependencyProperty DupliquerCommandProperty;
        /// <summary>
        /// La propriété de dépendance contenant la commande permettant de passer en mode édition
        /// </summary>
        public static readonly DependencyProperty EditerCommandProperty;
        /// <summary>
        /// La propriété de dépendance contenant le paramètre de la commande de suppression
        /// </summary>
        public static readonly DependencyProperty SupprimerCommandParameterProperty;
        // filigrane
        /// <summary>
        /// La propriété de dépendance du filigrane
        /// </summary>
        public static readonly DependencyProperty FiligraneProperty;
        // gestion de passage en focus
        /// <summary>
        /// La propriété de dépendance contenant la confirmation du passage en edition avec le focus
        /// </summary>
        public static readonly DependencyProperty IsPasserEnEditionAuFocusProperty;
        // tool tip
        /// <summary>
        /// Est-ce que le tool tip est automatique
        /// </summary>
        public static readonly DependencyProperty IsToolTipAutomatiqueProperty;
        /// <summary>
        /// Tool tip lorsque le contrôle est désactive
        /// </summary>
        public static readonly DependencyProperty ToolTipOnDisabledProperty;
        #endregion

        #region Events
        /// <summary>
        /// Même chose que le CLR
        /// </summary>
        private static void IsToolTipAutomatiquePropertyChanged(DependencyObject pSource, DependencyPropertyChangedEventArgs pArgs)
        {
            // One handler serves the text, the automatic flag, the disabled tooltip and IsEnabled
            // changes. All of them recompute the same tooltip.
            IsToolTipAutomatiquePropertyChanged(pSource as EditableTextBlockAvecBoutons);
        }
        private static void IsToolTipAutomatiquePropertyChanged(EditableTextBlockAvecBoutons pThis)
        {
            // A null text gives an empty enabled tooltip. When disabled, the text is joined to the
            // disabled message, for example "Name : not modifiable ".
            if (pThis != null && pThis.IsToolTipAutomatique)
            {
                var sTooltip = pThis.TexteModifiable;
                if (pThis.IsEnabled)
                {
                    pThis.ToolTip = sTooltip;
                }
                else
                {
                    pThis.ToolTip = sTooltip + " : " + pThis.ToolTipOnDisabled?.ToString() + " ";
                }
            }
        }

        /// <summary>
        /// Pour gerer le texte du context menu
        /// </summary>
        private void oBorderContext_ContextMenuOpening(object pSender, ContextMenuEventArgs pE)
        {
            // Only menu items that have a command and are enabled are counted. The loop stops once
            // two are found, because only "fewer than two" matters.
            var nbItemVisible = 0;
            foreach (var itemEnCon in m_ContextMenu.Items)
            {
                var itemEnContMenu = itemEnCon as MenuItem;
                if (itemEnContMenu != null)
                {
                    if (itemEnContMenu.Command != null && itemEnContMenu.IsEnabled)
                    {
                        nbItemVisible++;
                    }
                    if (nbItemVisible > 1)
                        break;
                }
            }
            // If fewer than two actions are usable, the opening is marked as handled and the menu
            // is not shown. A single entry would duplicate the visible buttons.
            pE.Handled = nbItemVisible < 2;
        }
        /// <summary>
        /// Gestion du clic rapide sur le textblock
        /// </summary>
        private void m_EditableTextBlock_MouseUp(object pSender, MouseButtonEventArgs pE)
        {
            // The command's own CanExecute decides. The default command allows it only while the
            // control is enabled.
            if (EditerCommand.CanExecute(null))
            {
                EditerCommand.Execute(null);
            }
        }

        /// <summary>
        /// Passage en mode édition si la demande n'est pas annulée
        /// </summary>
        private async Task OnConfirmerModificationAsync(CancellationToken token)
        {
            // Edit mode is entered only if the request was not cancelled. Nothing here is awaited,
            // so the switch happens synchronously.
            if (!token.IsCancellationRequested)
            {
                IsEnEdition = true;
            }
        }

        /// <summary>
        /// Gestion du changement d'activation de bouton
        /// </summary>
        private void EditableTextBlockAvecBoutons_IsEnabledChanged(object pSender, DependencyPropertyChangedEventArgs pArgs)
        {
            // Enabling or disabling changes the tooltip format, so it is rebuilt here.
            IsToolTipAutomatiquePropertyChanged(pSender as EditableTextBlockAvecBoutons);
        }
        #endregion //Events

        #region commands
        /// <summary>
        /// Appliquer le renommage
        /// </summary>
        private void AppliquerRenommageExecute()
        {
            // The pending name is copied into the bound text, and then the pending name is
            // cleared. The order matters, because clearing first would apply null.
            TexteModifiable = NomEnCoursRenommage;
            NomEnCoursRenommage = null;
        }
        /// <summary>
        /// Initialiser la commande d'édition par défaut
        /// </summary>
        private ICommand InitialiserEditerCommand() => new DelegateCommandAsync(OnConfirmerModificationAsync, CanExecuteEditAsync, null, false, true);
        
        /// <summary>
        /// A le droit d'executer
        /// </summary>
        private bool CanExecuteEditAsync() => IsEnabled;
        #endregion commands
    }
}
