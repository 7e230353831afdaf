/*
 * Builds a tree of report fields. Each node wraps a ChampReport and holds one child node for each
 * ChampReport that the wrapped field uses, and the public constructor builds these children
 * recursively. The node takes its name from the wrapped field and is saved, loaded and copied
 * under the ID, Name, Field and UsedField keys. Initialiser resets every member and runs both on
 * construction and at the start of Charger, so a load never keeps earlier state.
 */
using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.BI.MyEnum;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyBuilder.BI.BI.Classe
{
    [ClasseAutomatizedAttribute(Cle = "MyCalculatedReportFields")]
    public sealed class ChampCalculedReport : IIdentifiableModifiable, INom, ICopyable, IEnregistrable
    {
        private string myIdentifiant;
        private string myNom;
        private ChampReport myChampReport;
        private List<ChampCalculedReport> myChampsReportUtilised;

        [ProprieteAutomatizedAttribute(Cle = "ID")]
        public string Identifiant
        {
            get { return myIdentifiant; }
            private set { myIdentifiant = value; }
        }
        [ProprieteAutomatizedAttribute(Cle = "Name")]
        public string Nom
        {
            get { return myNom; }
            set { myNom = value; }
        }

        [ProprieteAutomatizedAttribute(Cle = "Field", ValeurParDefaut = "$FabriqueChampReport.Fabriquer<ChampReport>(EnumCategorieChampReport.ChampReport)$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public ChampReport ChampReport
        {
            get { return myChampReport; }
            private set { myChampReport = value; }
        }

        [ProprieteAutomatizedAttribute(Cle = "UsedField", ValeurParDefaut = "$d => new ChampCalculedReport()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<ChampCalculedReport> ChampsReportUtilised
        {
            get { return myChampsReportUtilised; }
            private set { myChampsReportUtilised = value; }
        }

        /// <summary>
        /// Used by CreerInstance and as the element factory when UsedField is loaded; it leaves a
        /// factory-made ChampReport and an empty child list.
        /// </summary>
        internal ChampCalculedReport()
        {
            Initialiser();
        }

        /// <summary>
        /// Constructeur de ChampCalculedReport
        /// </summary>
        /// <param name="champReport">Le champ du rapport pour lequel il faut créer le sous-report</param>
        public ChampCalculedReport(ChampReport champReport)
            : this()
        {
            // Replaces the placeholder ChampReport that Initialiser created through this().
            ChampReport = champReport;
            List<Champ> champsUtilises = new List<Champ>();
            // Collects the fields this field depends on, reaching Owner through the ChampBase
            // cast. Only the ChampReport ones become children, other Champ kinds are ignored, and
            // each child repeats the same walk for its own dependencies.
            champReport.RemplirChampUtilise(champsUtilises, ((ChampBase)champReport).Owner, false);

            foreach (ChampReport champ in champsUtilises.OfType<ChampReport>())
            {
                ChampsReportUtilised.Add(new ChampCalculedReport(champ));
            }

            // The node name mirrors the wrapped field's name as it stands at construction.
            Nom = ChampReport.Nom;
        }

        /// <summary>
        /// The explicit implementation lets the identifier be set through IIdentifiableModifiable
        /// while the property setter stays private.
        /// </summary>
        void IIdentifiableModifiable.SetIdentifiant(string identifiant)
        {
            Identifiant = identifiant;
        }

        public ICopyable CreerInstance()
        {
            return new ChampCalculedReport();
        }

        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Resets the members first, so a missing ID or Name loads as null and the child list
            // starts empty.
            Initialiser();
            var retSur = new RetourAvecListErreur();

            Identifiant = groupe.GetProprieteAndRemove<string>("ID");
            Nom = groupe.GetProprieteAndRemove<string>("Name");

            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, ChampReport, "Field");

            // Each saved child is created with the internal constructor and then loaded; only
            // errors from this list reach the returned result.
            retSur.AddRange(groupe.GetListAndRemove(ChampsReportUtilised, isChargerDepuisGray, args, "UsedField", null, d => new ChampCalculedReport()));
            return retSur;
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur(Identifiant, "ID");
            groupe.AjouterValeur(Nom, "Name");
            groupe.AjouterIEnregistrable(args, ChampReport, false, "Field");
            groupe.AjouterFromList(args, ChampsReportUtilised, "UsedField");
        }

        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            ChampCalculedReport copie = elementACopier as ChampCalculedReport;

            if (copie == null)
            {
                throw new InterneException("Copie d'un élément " + elementACopier.GetType() + "dans un élément " + GetType());
            }

            // The identifier is copied as well, so a copy carries the same ID as its source.
            Identifiant = copie.Identifiant;
            Nom = copie.Nom;

            ((ChampBase)ChampReport).Copy(copie.ChampReport, copyArgs);
            // After the wrapped field has been copied into the existing instance through
            // ChampBase, the child list is copied by Cloneur.
            Cloneur.CopyList(ChampsReportUtilised, copie.ChampsReportUtilised, copyArgs, null);
        }

        private void Initialiser()
        {
            Identifiant = null;
            Nom = null;
            ChampReport = FabriqueChampReport.Fabriquer<ChampReport>(EnumCategorieChampReport.ChampReport);
            ChampsReportUtilised = new List<ChampCalculedReport>();
        }

        public string Cle
        {
            get { return "MyCalculatedReportFields"; }
        }
    }
}
