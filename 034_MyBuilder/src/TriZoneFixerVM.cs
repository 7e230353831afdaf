/*
 * View model for a sort fixed to a workbook zone. It listens for changes to the workbook elements,
 * loads the selectable properties and copies the display-without-value flag from the source. It
 * then re-selects the zone stored in the source.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using GalroVik.FW.FW.Extension;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyOffice.FW.FW.Classe;
using MyTableur.FW.FW.Struct;
using MyTranslation.FW;
using System.Linq;

internal sealed partial class TriZoneFixerVM : TriFixerBaseDC
{
    private readonly ElementsTableur _elementsTableur;


    public TriZoneFixerVM(IProprieteTriDC ms, TriFixerZone source, ElementsTableur elementsTableur) : base(ms)
    {
        _elementsTableur = elementsTableur;
        // Subscribes to the workbook elements' change event so the list can follow changes made
        // after construction.
        _elementsTableur.ElementsChanged += ElementsTableurElementsChanged;

        IsAfficherSansValeur = source.IsAfficherSansValeur;
        // Properties must be loaded before the selection below, which searches them.
        LoadProprietes();


        // A stored zone that isn't found among the loaded values is left unselected without error.
        if (!string.IsNullOrEmpty(source.SelectedZone))
        {
            var valeur = Proprietes.Valeurs.FirstOrDefault(v => v.Nom == source.SelectedZone);
            if (valeur != null)
            {
                valeur.IsSelected = true;
            }
        }
    }
}
