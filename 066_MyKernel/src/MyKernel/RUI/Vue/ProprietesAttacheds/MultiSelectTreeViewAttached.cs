using System.Windows;
using System.Windows.Input;
using GalroVik.RUI.Composant;

namespace MyKernel.RUI.Vue.ProprietesAttacheds;

/// <summary>
/// Lets a MultipleSelectionTreeView run a bound command when one of its items is double-clicked.
/// </summary>
public static class MultiSelectTreeViewAttached
{
	// Using a DependencyProperty as the backing store for DoubleClickCommand.  This enables animation, styling, binding, etc...
	public static readonly DependencyProperty DoubleClickCommandProperty = DependencyProperty.RegisterAttached("DoubleClickCommand", typeof(ICommand), typeof(MultiSelectTreeViewAttached), 
		new PropertyMetadata(null, DoubleClickCommandValueChanged));
    
    /// <summary>
    /// The handler is added on every value change, including a change to null. Each change replaces
    /// the previous subscription, so only one is kept, and a DataContext change leaves it in place.
    /// </summary>
    private static void DoubleClickCommandValueChanged(DependencyObject e, DependencyPropertyChangedEventArgs n)
    {
	    if (e is MultipleSelectionTreeView msTV)
	    {
		    // The handler reads the command again on each click, so a later rebinding is picked up
		    // without resubscribing.
		    msTV.MouseDoubleClick -= OnMouseDoubleClick;
		    msTV.MouseDoubleClick += OnMouseDoubleClick;
	    }
    }

    /// <summary>
    /// The command parameter is the DataContext of the pressed item. It is null when no item was
    /// pressed.
    /// </summary>
    private static void OnMouseDoubleClick(object e, MouseButtonEventArgs n)
    {
	    ICommand? command = GetDoubleClickCommand(e as DependencyObject);
	    // A null parameter is still passed to CanExecute and Execute, so commands must accept
	    // null.
	    object? element = (e as MultipleSelectionTreeView)?.ItemPressed?.DataContext;
	    // Execute only runs when CanExecute agrees, so a disabled command ignores the
	    // double-click.
	    if (command != null && command.CanExecute(element))
	    {
		    command.Execute(element);
	    }
    }

    public static void SetDoubleClickCommand(DependencyObject element, ICommand value)
    {
        element.SetValue(DoubleClickCommandProperty, value);
    }

    public static ICommand? GetDoubleClickCommand(DependencyObject element)
    {
	    return element.GetValue(DoubleClickCommandProperty) as ICommand;
    }
}
