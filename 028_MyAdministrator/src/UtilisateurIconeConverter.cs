/*
 * Value converter that picks a vector icon from the shared resource dictionary. A
 * SelectedUtilisateurVM gets the "UtilisateurWindows" icon, and every other value, null included,
 * gets the "UtilisateurGroupe" icon. Both icons are looked up once in static fields, so every
 * binding receives the same objects. ConvertBack throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GalroVik.RUI.Vue.Resources;
using MyKernel.BI.Securite.Classe;
using MyKernel.RUI.VueModele;

/// <summary>
/// ValueConvertor pour convertir un utilisateur en icône
/// </summary>
internal sealed class UtilisateurIconeConverter : IValueConverter
{
	private static readonly object _IconeUtilisateur = ResourceImagesVectorielles.DictionaryVectoriels["UtilisateurWindows"];
	private static readonly object _IconeGroupe = ResourceImagesVectorielles.DictionaryVectoriels["UtilisateurGroupe"];

	/// <inheritdoc />
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		var tRetour = value is SelectedUtilisateurVM ? _IconeUtilisateur : _IconeGroupe;

		return tRetour;
	}

	/// <inheritdoc />
	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
