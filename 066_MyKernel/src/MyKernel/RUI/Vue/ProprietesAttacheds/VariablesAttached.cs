/*
 * Attached properties that link an element to a variable kind and to a control to fill. When the
 * target control is set on a Button, the Button's Click is routed to SetBoutonClick.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.RUI.Vue.ProprietesAttacheds;

public static partial class VariablesAttached
{
    /// <summary>
    /// The kind of variable inserted by the element. It defaults to Toutes, every variable.
    /// </summary>
    public static readonly DependencyProperty TypeVariableProperty = DependencyProperty.RegisterAttached("TypeVariable", typeof(EnumTypeVariables), typeof(VariablesAttached),
        new PropertyMetadata(EnumTypeVariables.Toutes));

    /// <summary>
    /// The change callback runs only when the value really changes; setting the same control again
    /// does not reach it.
    /// </summary>
    public static readonly DependencyProperty ControlARemplirProperty = DependencyProperty.RegisterAttached("ControlARemplir", typeof(Control), typeof(VariablesAttached),
        new PropertyMetadata(null, LorsQueControlARemplirsChange));

	public static void SetTypeVariable(DependencyObject element, EnumTypeVariables value)
	{
	    element.SetValue(TypeVariableProperty, value);
	}

	public static EnumTypeVariables GetTypeVariable(DependencyObject element)
	{
		return (EnumTypeVariables?)element.GetValue(TypeVariableProperty) ?? default;
	}

	private static void LorsQueControlARemplirsChange(DependencyObject e, DependencyPropertyChangedEventArgs n)
	{
		// Elements other than a Button keep the stored control but get no click handling.
		if (e is Button bouton)
		{
		    bouton.Click += SetBoutonClick;
		}
	}

    public static void SetControlARemplir(DependencyObject element, Control value)
    {
        element.SetValue(ControlARemplirProperty, value);
    }

    public static Control GetControlARemplir(DependencyObject element)
    {
        // Returns null when the property is unset, which is its default, even though the return
        // type is not nullable.
        return (element.GetValue(ControlARemplirProperty) as Control)!;
    }
}
