/*
 * Control that plays a Lottie animation chosen by the TypeLoader property. When the template is
 * applied, it looks up the LottieAnimationView part by name. It then sets that part's ResourcePath
 * to the file GetResourceName maps from the current TypeLoader. The path is assigned only at that
 * point, so a TypeLoader changed later takes effect the next time the template is applied.
 */
#region Imports

using System;
using System.Windows;
using System.Windows.Controls;
using LottieSharp.WPF;
using GalroVik.RUI.Vue.Resources;

#endregion

namespace GalroVik.RUI.Composant;

/// <summary>
///     MyLoader est un composant graphique qui affiche un loader (animation)
///     selon le type de loader choisi.
/// </summary>
[TemplatePart(Name = PART_lottieAnimationView, Type = typeof(LottieAnimationView))]
public sealed class MyLoader : Control
{
    /// <summary>
    /// Shared by the TemplatePart attribute and the FindName lookup, so the template's animation
    /// element must carry exactly this name.
    /// </summary>
    private const string PART_lottieAnimationView = "PART_lottieAnimationView";

    /// <summary>
    ///     Animation
    /// </summary>
    private LottieAnimationView? lottieAnimationView;

    /// <summary>
    ///     Charger en static le constructeur
    /// </summary>
    static MyLoader()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(MyLoader), new FrameworkPropertyMetadata(typeof(MyLoader)));
    }

    #region TypeLoader

    /// <summary>
    /// The default comes from LoaderFileProduit.TypeLoader, so a loader with no TypeLoader set uses
    /// that value.
    /// </summary>
    public static readonly DependencyProperty TypeLoaderProperty = DependencyProperty.Register(nameof(TypeLoader),
        typeof(EnumTypeLoader), typeof(MyLoader), new PropertyMetadata(LoaderFileProduit.TypeLoader));

    public EnumTypeLoader TypeLoader
    {
        get => (EnumTypeLoader)GetValue(TypeLoaderProperty);
        set => SetValue(TypeLoaderProperty, value);
    }

    #endregion

    #region Overrides of Control

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        // A template without this part, or whose part is of another type, leaves the field null,
        // and ChangerAnimation then does nothing.
        lottieAnimationView = Template.FindName(PART_lottieAnimationView, this) as LottieAnimationView;

        ChangerAnimation();
    }

    #endregion

    #region Methodes

    private void ChangerAnimation()
    {
        if (lottieAnimationView == null)
        {
            return;
        }

        lottieAnimationView.ResourcePath = GetResourceName(TypeLoader);
    }

    /// <summary>
    /// Obtention du chemin de l'image attendu
    /// </summary>
    /// <param name="typeLoader"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    private static string GetResourceName(EnumTypeLoader typeLoader)
    {
        // Each of the ten listed values pairs with its LoaderFileProduit file. Any other value,
        // such as a cast integer, throws ArgumentOutOfRangeException, which surfaces from
        // OnApplyTemplate.
        return typeLoader switch
        {
            EnumTypeLoader.Data => LoaderFileProduit.DataLoader,
            EnumTypeLoader.DataLight => LoaderFileProduit.DataLoaderLight,
            EnumTypeLoader.Builder => LoaderFileProduit.BuilderLoader,
            EnumTypeLoader.BuilderLight => LoaderFileProduit.BuilderLoaderLight,
            EnumTypeLoader.Page => LoaderFileProduit.PageLoader,
            EnumTypeLoader.PageLight => LoaderFileProduit.PageLoaderLight,
            EnumTypeLoader.Messenger => LoaderFileProduit.MessengerLoader,
            EnumTypeLoader.MessengerLight => LoaderFileProduit.MessengerLoaderLight,
            EnumTypeLoader.Center => LoaderFileProduit.CenterLoader,
            EnumTypeLoader.CenterLight => LoaderFileProduit.CenterLoaderLight,
            _ => throw new ArgumentOutOfRangeException(nameof(typeLoader), typeLoader, null)
        };
    }

    #endregion
}
