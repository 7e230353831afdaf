using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Le mode d'insertion de l'ETL d'un modèle (suppression de la table, cumul, mise à jour, insertion ou mise à jour),
    /// avec le filtre qui choisit les lignes que les modes de mise à jour remplacent.
    /// </summary>
    public abstract class ModeInsertionBase : ICopyable, IEnregistrable
    {
        private const string CleFiltreETL = "FiltreETL";

        protected ModeInsertionBase() : this(null)
        {
        }

        protected ModeInsertionBase(Modele modele)
        {
            Modele = modele;
            FiltreETL = new Filtre(modele, CleFiltreETL, null);
        }

        protected Modele Modele { get; }

        public abstract EnumModeInsertion ModeInsertion { get; }

        /// <summary>Le filtre des lignes remplacées (modes de mise à jour).</summary>
        public Filtre FiltreETL { get; private set; }

        public void RemplacerFiltreETL(Filtre filtre)
        {
            FiltreETL = filtre;
        }

        /// <summary>
        /// Ce que le mode lit de plus dans le groupe de la configuration ETL avant qu'elle ne soit chargée.
        /// </summary>
        internal virtual void AddPersistenceItems(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerModif)
        {
        }

        public virtual RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur retour = new RetourAvecListErreur();
            if (groupe.Contains(CleFiltreETL))
            {
                retour.AddRange(groupe.ChargerIEnregistrable(isChargerDepuisGray, args, FiltreETL, CleFiltreETL));
            }
            return retour;
        }

        public virtual void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterIEnregistrable(args, FiltreETL, false, CleFiltreETL);
        }

        public abstract ICopyable CreerInstance();

        public virtual void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            if (elementACopier is not ModeInsertionBase mode)
            {
                throw new InterneException(TypeCopieIncompatibleException.Message + elementACopier.GetType() + TypeCopieIncompatibleException.MessageCopieQuNotCopier + GetType());
            }
            FiltreETL.Copy(mode.FiltreETL, copyArgs);
        }

        public abstract string Cle { get; }
    }

    /// <summary>
    /// Le mode cumul : les données lues s'ajoutent à celles de la table.
    /// </summary>
    public sealed class CumulativeModeInsertion : ModeInsertionBase
    {
        private CumulativeModeInsertion()
        {
        }

        public CumulativeModeInsertion(Modele modele) : base(modele)
        {
        }

        public override EnumModeInsertion ModeInsertion => EnumModeInsertion.Cumul;

        public override ICopyable CreerInstance() => new CumulativeModeInsertion();

        public override string Cle => "ModeInsertionCumul";
    }

    /// <summary>
    /// Le mode mise à jour : les lignes que choisit le filtre ETL sont supprimées puis insérées à nouveau.
    /// </summary>
    public sealed partial class ModeInsertionSupprLigneInsert : ModeInsertionBase
    {
        private ModeInsertionSupprLigneInsert()
        {
        }

        public ModeInsertionSupprLigneInsert(Modele modele) : base(modele)
        {
        }

        public override EnumModeInsertion ModeInsertion => EnumModeInsertion.MiseAJourLigneInsertion;

        public override ICopyable CreerInstance() => new ModeInsertionSupprLigneInsert();

        public override string Cle => "ModeInsertionSupprLigneInsert";
    }
}
