/*
 * Window that sets its view model as DataContext before InitializeComponent, so XAML bindings
 * resolve against it from the start, and reports TableCorrespondanceListeChoix as its size-form
 * name.
 */
using System.Windows;
using GalroVik.RUI.Vue.Fenetres;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace App.Views;

/// <summary>
/// Logique d'interaction pour TreeSelectionWindow2.xaml
/// </summary>
internal sealed partial class TreeSelectionWindow2
{
    public TreeSelectionWindow2(ObsoleteElementsViewModel filtreListeChoixVM)
    {
        DataContext = filtreListeChoixVM;
        InitializeComponent();
    }

    public override string NomUniquePourSizeForm => @"TableCorrespondanceListeChoix";
}
