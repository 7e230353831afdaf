using MyKernel.BI.BI.Interface;

namespace MyBuilder.BI.BI.Classe
{
    // When a report field moves to another report (ChampReport.ChangeOwner), the elements that it holds resolve the
    // fields they name again in the new owner.

    public sealed partial class Total
    {
        /// <summary>The report whose fields the total's grouping field is resolved in.</summary>
        internal IChampOwner Owner
        {
            get => _donneeOwner;
            set => _donneeOwner = value;
        }

        /// <summary>Takes the new owner and resolves the grouping field in it again from its identifier.</summary>
        internal void ChangeOwner(IChampOwner owner)
        {
            Owner = owner;
            RegroupementSur = null;
            InitialiserChampsOwner(owner);
        }

        /// <summary>The same for the field manager of a pivot table or a listing (the report).</summary>
        internal void SetChampOwner(IGestionnaireChamp champOwner) => ChangeOwner((IChampOwner)champOwner);
    }

    public partial class Podium
    {
        /// <summary>Resolves the podium's indicator in the new owner, as after a load.</summary>
        internal void ChangeOwner(IChampOwner owner, bool isChargerDepuisGray) => PostCharger(owner, isChargerDepuisGray);
    }

    public sealed partial class OperationIndicateur
    {
        /// <summary>
        /// Resolves the operation's reference fields in the new owner, as after a load: by name among the destination
        /// fields for a Gray load, by identifier otherwise.
        /// </summary>
        internal void ChangeOwner(IChampOwner owner, bool isChargerDepuisGray) => ChargerChamp(owner, isChargerDepuisGray);
    }
}

namespace MyBuilder.BI.BI.Classe
{
    public sealed partial class ItemTriIndicateur
    {
        /// <summary>Name of the indicator sorted on (null while it is not resolved).</summary>
        internal string NomChamp => Indicateur?.Nom;

        /// <summary>Resolves the indicator in the new owner, as after a load.</summary>
        internal void ChangeOwner(IChampOwner owner) => PostCharger(owner);
    }
}
