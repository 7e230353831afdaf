/*
 * Holds three view-model enums: data-visualisation tab states with explicit values 0 to 3, the
 * kinds of field modification, and the two tabs of field properties.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace MyData.RUI.VueModele.MyEnum
{
    // Pour l’onglet de visualisation data
    public enum EnumEtatVisualisationData
    {
        VueInitiale = 0,
        VueProjet = 1,
        VueModele = 2,
        VueHierarchie = 3,
    }

    public enum EnumTypeModifictation
    {
        Libelle,
        Qualification,
        Description,
        Masque,
        Type
    }

    public enum EnumProprietesChampDataTabItem
    {
        Propriete,
        Qualite
    }
}
