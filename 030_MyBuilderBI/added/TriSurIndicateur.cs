using System.Collections.Generic;
using MyBuilder.Engine.Interface;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// Sort of a report field on indicators (ChampReport makes it for EnumTri.Indicateur,
    /// adds one ItemTriIndicateur per indicator and resolves them in the report that owns the field). Its items are
    /// saved as a list under the key Indicateurs.
    /// </summary>
    public sealed class TriSurIndicateur : ITriBase, ITriSurIndicateur
    {
        public List<ItemTriIndicateur> Indicateurs { get; private set; } = new List<ItemTriIndicateur>();

        public EnumTri TypeTri => EnumTri.Indicateur;

        public bool IsAfficherSansValeur => false;

        public IReadOnlyList<string> ValeurTriPersonnaliseReadOnly => null;

        public IReadOnlyList<IItemTriIndicateur> GetIndicateurs => Indicateurs;

        public string Cle => nameof(TriSurIndicateur);

        /// <summary>One item, in ascending order, for each of the given indicators.</summary>
        public void CreerTriIndicateurs(IEnumerable<IChampIndicateur> indicateurs) => Indicateurs.AddRange(System.Linq.Enumerable.Select(indicateurs, i => new ItemTriIndicateur(i)));

        /// <summary>Resolves each item's indicator in the report that now owns the sorted field.</summary>
        internal void ChangeOwner(IChampOwner owner) => Indicateurs.ForEach(i => i.PostCharger(owner));

        public ICopyable CreerInstance() => new TriSurIndicateur();

        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            Indicateurs = new List<ItemTriIndicateur>();
            Cloneur.CopyList(Indicateurs, ((TriSurIndicateur)elementACopier).Indicateurs, copyArgs);
        }

        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray = false)
        {
            Indicateurs.Clear();
            return groupe.GetListAndRemove(Indicateurs, isChargerDepuisGray, args, nameof(Indicateurs), null, _ => new ItemTriIndicateur());
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterFromList(args, Indicateurs, nameof(Indicateurs));
        }
    }

    /// <summary>
    /// Fixed sort of a report field on the values of a named zone of the sheet (ChampReport
    /// makes it for EnumTri.FixerZone, the engine fills its values from the zone SelectedZone). The zone is saved
    /// under SelectedZone with the flags of TriFixerBase; its values are read from the zone at each run.
    /// </summary>
    public sealed class TriFixerZone : TriFixerBase, ITriFixerZone
    {
        public TriFixerZone()
        {
            ValeursTriPersonnalise = new List<string>();
        }

        public string SelectedZone { get; set; }

        public override List<string> ValeursTriPersonnalise { get; protected set; }

        public override EnumTri TypeTri => EnumTri.FixerZone;

        public override ICopyable CreerInstance() => new TriFixerZone();

        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            base.Copy(elementACopier, copyArgs);
            SelectedZone = ((TriFixerZone)elementACopier).SelectedZone;
        }

        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            var retour = base.Charger(groupe, args, isChargerDepuisGray);
            SelectedZone = groupe.GetProprieteAndRemove(nameof(SelectedZone), null, string.Empty);
            return retour;
        }

        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            base.Enregistrer(groupe, args);
            groupe.AjouterValeur(SelectedZone, nameof(SelectedZone), string.Empty);
        }
    }
}
