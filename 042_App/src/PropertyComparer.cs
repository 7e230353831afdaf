/*
 * Orders dictionary value rows by one chosen column. The constructor maps a property name to a
 * value getter, and Compare first handles shared keys and empty key names, then compares the
 * getter's values in the requested direction. The non-generic overload serves callers that accept
 * only IComparer.
 */
using App.Views;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

sealed class PropertyComparer : IComparer<DictionaryValueViewModel>, IComparer
{
    private readonly ListSortDirection _direction;
    private readonly Func<DictionaryValueViewModel, object> _getPropertyValue;

    public PropertyComparer(ListSortDirection direction, string propertyName)
    {
        _direction = direction;
        if (propertyName == DictionaryValueViewModel.IsActifPropertyName)
            _getPropertyValue = t => t.IsActif;
        else if (propertyName == DictionaryValueViewModel.ClefNomPropertyPath)
            _getPropertyValue = t => t.Clef.Nom;
        else if (propertyName == DictionaryValueViewModel.LibelleNomPropertyPath)
            _getPropertyValue = t => t.Libelle.Nom;
        else if (propertyName == DictionaryValueViewModel.DescriptionNomPropertyPath)
            _getPropertyValue = t => t.Description.Nom;
        else if (propertyName == DictionaryValueViewModel.QualificationPropertyName)
            _getPropertyValue = t => t.Qualification?.Nom;
        else if (propertyName == DictionaryValueViewModel.TypePropertyName)
            _getPropertyValue = t => t.Type?.Nom;
        else if (propertyName == DictionaryValueViewModel.MasquePropertyName)
            _getPropertyValue = t => t.Masque?.ToString();

        // None of the known names matched, so an unsupported column fails at construction rather
        // than during sorting.
        if (_getPropertyValue == null)
            throw new MyCore.FW.Classe.InterneException(StringDecoder.GetText(-1034665527) + propertyName);
    }

    public int Compare(DictionaryValueViewModel x, DictionaryValueViewModel y)
    {
        if (x.Clef == y.Clef)
            return 0;

        // Rows with a null or empty key name go before the others whatever the direction.
        if (string.IsNullOrEmpty(x.Clef.Nom))
            return -1;

        if (string.IsNullOrEmpty(y.Clef.Nom))
            return 1;

        if (_direction == ListSortDirection.Ascending)
            return Comparer.Default.Compare(_getPropertyValue(x), _getPropertyValue(y));

        // Descending swaps the arguments instead of negating the result; Comparer.Default puts
        // null before non-null, so a missing Type or Qualification comes first ascending and last
        // descending.
        return Comparer.Default.Compare(_getPropertyValue(y), _getPropertyValue(x));
    }

    public int Compare(Object a, Object b)
    {
        if (a is DictionaryValueViewModel triA && b is DictionaryValueViewModel triB)
            return Compare(triA, triB);

        // Any argument that is not a DictionaryValueViewModel, including null, throws.
        throw new MyCore.FW.Classe.InterneException(StringDecoder.GetText(-1034665569));
    }
}
