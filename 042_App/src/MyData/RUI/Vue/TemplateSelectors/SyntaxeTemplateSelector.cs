/*
 * Chooses which of three data templates displays an SQL syntax item, based on the EnumSyntaxeSQL
 * key of the item. The three templates are supplied through the public properties, and
 * SelectTemplate reads them again on each call. Most keys (comparisons, ranges, lists, text
 * matching, collation and aggregates) share the text template, while the day-of-year key gets the
 * date template and the join key gets the join template.
 */
using System.Windows;
using System.Windows.Controls;
using MyCore.FW.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;

namespace MyData.RUI.Vue.TemplateSelectors;

public sealed class SyntaxeTemplateSelector : DataTemplateSelector
{
    public SyntaxeTemplateSelector()
    {
    }

    public DataTemplate StringTemplate { get; set; }

    public DataTemplate JointureTemplate { get; set; }

    public DataTemplate DateTemplate { get; set; }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        // ReSharper disable once PatternAlwaysOfType
        if (item is not MyTypedItemVM<EnumSyntaxeSQL> myItem) return StringTemplate;
        switch (myItem.Clef)
        {
            case EnumSyntaxeSQL.Different:
            case EnumSyntaxeSQL.Egal:
            case EnumSyntaxeSQL.EstNul:
            case EnumSyntaxeSQL.EstNonNul:
            case EnumSyntaxeSQL.Entre_inclus_inf_et_sup:
            case EnumSyntaxeSQL.Entre_exclus_inf_et_sup:
            case EnumSyntaxeSQL.Entre_inclus_inf_et_exclus_sup:
            case EnumSyntaxeSQL.Entre_exclus_inf_et_inclus_sup:
            case EnumSyntaxeSQL.DansLaListe:
            case EnumSyntaxeSQL.CommenceParLeTexte:
            case EnumSyntaxeSQL.FinitParLeTexte:
            case EnumSyntaxeSQL.Contient:
            case EnumSyntaxeSQL.PlusGrande:
            case EnumSyntaxeSQL.PlusGrandeEgale:
            case EnumSyntaxeSQL.PlusPetit:
            case EnumSyntaxeSQL.PlusPetiteEgale:
            case EnumSyntaxeSQL.Collate_Latin_General:
            case EnumSyntaxeSQL.Somme:
            case EnumSyntaxeSQL.Moyenne:
            case EnumSyntaxeSQL.Min:
            case EnumSyntaxeSQL.Max:
                return StringTemplate;
            case EnumSyntaxeSQL.JourDeLAnnee:
                return DateTemplate;
            case EnumSyntaxeSQL.Jointure:
                return JointureTemplate;
            default:
                // Any key not listed above makes selection throw instead of silently picking a
                // template, so each new enum value has to be placed in one of the groups.
                throw new InterneException(myItem.Clef + " n'est pas prévu");
        }
    }
}
