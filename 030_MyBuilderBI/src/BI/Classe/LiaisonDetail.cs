/*
 * Ties one link to a sub-report and one of its fields, plus a join option, and persists these
 * references by name and identifier rather than as objects. On save, PreEnregistrer writes the
 * report's name and the field's identifier. On load, Charger first clears the instance, then
 * PreCharger finds the report among _report's sub-reports and the field in _model, and finally the
 * join option is read. These lookups depend on _report and _model, which only the internal
 * constructor sets.
 */
using System;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    ///     Une liaison se décompose en plusieurs LiaisonDetail qui représente une table et un champ
    /// </summary>
    [ClasseAutomatized(Cle = "LiaisonDetail", HasPreCharger = true, HasPreEnregistrer = true)]
    public sealed partial class LiaisonDetail : ICopyable, IEnregistrable
    {
        /// <summary>
        /// Read-only and set only by the internal constructor, so an instance built any other way
        /// has no model to resolve fields against.
        /// </summary>
        private readonly IModeleSource _model;
        private Champ _monChamp;
        [ProprieteAutomatized(Cle = "SimpleJointure", ValeurParDefaut = EnumJointureSimple.Tous, TypeDeCopie = EnumCasDeCopie.TypeDeBase)]
        private EnumJointureSimple _simpleJointure;

        /// <summary>
        ///     Constructeur pour la sérialisation
        /// </summary>
        private LiaisonDetail()
        {
            Initialiser();
        }

        /// <summary>
        /// This is the constructor used when details are created for loading, because it supplies
        /// the context PreCharger needs.
        /// </summary>
        internal LiaisonDetail(ReportExecutableBase report, IModeleSource model) : this()
        {
            _report = report;
            _model = model;
        }

        /// <summary>
        /// Sets the visible Report only, leaving _report and _model unset.
        /// </summary>
        public LiaisonDetail(ReportExecutableBase report) : this()
        {
            Report = report;
        }


        /// <summary>
        ///     Constructeur
        /// </summary>
        public LiaisonDetail(ReportExecutableBase report, Champ champ) : this(report)
        {
            Champ = champ;
        }

        #region LiaisonDetail Report

        /// <summary>
        ///     Table associée du liaison détail
        /// </summary>
        [ProprieteAutomatized(Cle = "Table", IsPersistant = false, ValeurParDefaut = null, TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public ReportExecutableBase Report { get; private set; }

        #endregion

        #region LiaisonDetail Champ

        /// <summary>
        ///     Le champ associé du liaison détail
        /// </summary>
        [ProprieteAutomatized(Cle = "Field", IsPersistant = false, ValeurParDefaut = null, TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public Champ Champ
        {
            get { return _monChamp; }
            set { _monChamp = value; }
        }

        #endregion

        internal void PreCharger(ReportExecutableBase report)
        {
            Report = report;
        }

        private void PreEnregistrer(GroupePersistantDico groupe)
        {
            // Report is saved by name and the field by identifier; a null report writes no
            // "IdReport" and a null field writes no "IdChamp".
            if (Report != null)
            {
                groupe.AjouterValeur(Report.Nom, "IdReport");
            }
            if (Champ != null)
            {
                groupe.AjouterValeur(Champ.Identifiant, "IdChamp");
            }
        }

        private RetourAvecErreur PreCharger(GroupePersistantDico groupe)
        {
            var nomReport = groupe.GetProprieteAndRemove("IdReport", String.Empty);
            if (!string.IsNullOrEmpty(nomReport))
            {
                // An unknown name leaves Report null.
                Report = _report.SousReportList.GetByNomOrDefault(nomReport);
                if (Report != null)
                {
                    // The field is looked up only when the report was found. Otherwise "IdChamp"
                    // stays in the group and Champ stays null.
                    var nomChamp = groupe.GetProprieteAndRemove("IdChamp", string.Empty);
                    if (!string.IsNullOrEmpty(nomChamp))
                    {
                        // A result that is not a Champ becomes null through the as cast.
                        Champ = _model.GetByIdentifiant(nomChamp, Champ) as Champ;
                    }
                }
            }
            return RetourAvecErreur.OperationReussie;
        }

        #region ICopyable

        public ICopyable CreerInstance()
        {
            return new LiaisonDetail();
        }

        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Clears Report, Champ and the join option first, so keys missing from the group leave
            // them at their defaults.
            Initialiser();
            var retour = new RetourAvecListErreur();
            var resultat = PreCharger(groupe);
            if (!resultat.IsOperationReussie)
            {
                retour.Add(resultat);
                return retour;
            }
            // A missing join option defaults to Tous.
            _simpleJointure = groupe.GetProprieteAndRemove<EnumJointureSimple>("SimpleJointure", defaultValue: EnumJointureSimple.Tous);
            return retour;
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            PreEnregistrer(groupe);
            // Tous is passed as the default to match the default used when loading.
            groupe.AjouterValeur(_simpleJointure, "SimpleJointure", defaut: EnumJointureSimple.Tous);
        }

        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            var liaisonDetail = elementACopier as LiaisonDetail;
            if (liaisonDetail == null)
            {
                throw new InterneException("Impossible de faire une copie du type " + elementACopier.GetType() +
                                           " vers le type " + GetType());
            }
            // Report and Champ are shared with the source, not cloned. _report and _model are not
            // copied.
            Report = liaisonDetail.Report;
            Champ = liaisonDetail.Champ;
            _simpleJointure = liaisonDetail._simpleJointure;
        }

        private void Initialiser()
        {
            Report = null;
            Champ = null;
            _simpleJointure = EnumJointureSimple.Tous;
        }

        public string Cle => "LiaisonDetail";
        #endregion

    }
}
