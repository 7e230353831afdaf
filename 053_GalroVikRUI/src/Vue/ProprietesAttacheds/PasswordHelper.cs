/*
 * Keeps a PasswordBox's text in step with a bindable attached Password value. Text typed in the
 * box is passed through MyDES.Crypter and written to Password. When Password changes from
 * elsewhere, MyDES.DeCrypter of the new value is put back into the box. Both calls are keyed by
 * the attached Sel value. The private IsChangementEnCours flag marks writes that start from the
 * box, so the Password callback does not push them back into it. Changing Sel rewrites Password
 * from the current box text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using GalroVik.FW.Cryptage;

namespace GalroVik.RUI.Vue.ProprietesAttacheds;

public static class PasswordHelper
{
    static PasswordHelper()
    {
        SelProperty = DependencyProperty.RegisterAttached("Sel", typeof(string), typeof(PasswordHelper), new FrameworkPropertyMetadata(string.Empty, PropertyChangedCallback)
        {
            DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
        });

        // Two-way by default with a PropertyChanged trigger, so each write made by PasswordChanged
        // reaches the bound source at once.
        PasswordProperty = DependencyProperty.RegisterAttached("Password", typeof(string), typeof(PasswordHelper), new FrameworkPropertyMetadata("", PwdPropertyChangedCallback)
        {
            DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            BindsTwoWayByDefault = true
        });

        IsChangementEnCoursProperty = DependencyProperty.RegisterAttached("IsChangementEnCours", typeof(bool), typeof(PasswordHelper), new FrameworkPropertyMetadata(false, (PropertyChangedCallback) null));
    }

    public static readonly DependencyProperty SelProperty;
    
    public static readonly DependencyProperty PasswordProperty;

    private static readonly DependencyProperty IsChangementEnCoursProperty;

    public static string GetPassword(DependencyObject dp)
    {
        return (string) dp.GetValue(PasswordProperty);
    }

    public static void SetPassword(DependencyObject dp, string value)
    {
        dp.SetValue(PasswordProperty, value);
    }

    private static bool Get_IsChangementEnCours(DependencyObject e)
    {
        return (bool) e.GetValue(IsChangementEnCoursProperty);
    }

    private static void Set_IsChangementEnCours(DependencyObject e, bool inutilise)
    {
        e.SetValue(IsChangementEnCoursProperty, inutilise);
    }

    public static string GetSel(DependencyObject dp)
    {
        return (string) dp.GetValue(SelProperty);
    }

    public static void SetSel(DependencyObject dp, string value)
    {
        dp.SetValue(SelProperty, value);
    }

    private static void PwdPropertyChangedCallback(DependencyObject e, DependencyPropertyChangedEventArgs as_)
    {
        if (e is PasswordBox pb)
        {
            // Removing the handler first keeps at most one subscription however often Password
            // changes, and stops the assignment below from raising PasswordChanged and writing
            // straight back. The handler is attached only after Password has changed value at
            // least once.
            pb.PasswordChanged -= PasswordChanged;
            if (!Get_IsChangementEnCours(e))
            {
                pb.Password = MyDES.DeCrypter((string) as_.NewValue, GetSel(pb));
            }

            pb.PasswordChanged += PasswordChanged;
        }
    }

    private static void PasswordChanged(object sender, RoutedEventArgs inutilise)
    {
        if (sender is not PasswordBox pb)
        {
            return;
        }

        // The flag is held around the write so PwdPropertyChangedCallback does not turn the new
        // value back into box text.
        Set_IsChangementEnCours(pb, true);
        SetPassword(pb, MyDES.Crypter(pb.Password, GetSel(pb)));
        Set_IsChangementEnCours(pb, false);
    }

    private static void PropertyChangedCallback(DependencyObject e, DependencyPropertyChangedEventArgs as_)
    {
        if (e is not PasswordBox pb)
        {
            return;
        }

        var be = pb.GetBindingExpression(PasswordProperty);
        // Returns when Password is unbound or its binding points at a data item other than the
        // box's current DataContext, so a Sel change does not write into a source the box no
        // longer shows.
        if (be == null || be.DataItem != pb.DataContext)
        {
            return;
        }

        Set_IsChangementEnCours(pb, true);
        SetPassword(pb, MyDES.Crypter(pb.Password, GetSel(pb)));
        Set_IsChangementEnCours(pb, false);
    }
}
