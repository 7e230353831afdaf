/*
 * Holds one persisted and copyable value, the segment identifier of a report field structure.
 * Charger resets it and then reads "IdSegmentProprieteRapport", defaulting to an empty string.
 * Enregistrer writes it back under the same key, and Copy takes it from another instance.
 */
using System.Text.Json.Nodes;
using ClosedXML.Excel;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyFile.Data.Fichier;
using MyIdentity.BI.MyEditeur.Service;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.BI.MyEnum.Couleur;
using MyKernel.BI.Data.Helper;
using MyKernel.BI.Data.Interface;
using MyKernel.BI.FW.Classe.HistoriqueExecution;
using MyKernel.BI.FW.Exception;
using MyKernel.BI.FW.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyPersistance.FW.Operation;
using MyPersistance.FW.Operation.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW.Classe;
using MyTableur.FW.Exception;
using MyTableur.FW.Excel;
using MyTableur.FW.Excel.ExcelClosedXml;
using MyTableur.FW.Excel.ExcelClosedXml.Conversion;
using MyTableur.FW.Excel.ExcelClosedXml.Interface;
using MyTableur.FW.Export;
using MyTableur.FW.Interne.Helper;
using MyTranslation.FW;
using MyTranslation.FW.Interface;
using Newtonsoft.Json.Linq;

namespace MyBuilder.BI.BI.Classe
{
    [ClasseAutomatized(Cle = "StructureChampReport")]
    public sealed class StructureChampReport : ICopyable, IEnregistrable
    {
        internal StructureChampReport()
        {
            Initialiser();
        }

        /// <summary>
        /// Charger and Enregistrer store this value under "IdSegmentProprieteRapport", not under
        /// the attribute's key.
        /// </summary>
        [ProprieteAutomatized(Cle = "IdSlicer", ValeurParDefaut = "")]
        public string IdentifiantSegment { get; private set; }

        public ICopyable CreerInstance()
        {
            return new StructureChampReport();
        }

        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // The reset comes first, so a group without the key leaves the identifier empty. The
            // list returned always contains no errors.
            Initialiser();

            RetourAvecListErreur retour = new RetourAvecListErreur();

            IdentifiantSegment = groupe.GetProprieteAndRemove("IdSegmentProprieteRapport", null, string.Empty);
            
            return retour;
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur(IdentifiantSegment, "IdSegmentProprieteRapport",string.Empty);
        }

        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // Copying from any other type throws, with a message that names both types. copyArgs
            // is ignored.
            if (!(elementACopier is StructureChampReport source))
            {
                throw new InterneException("Tentative de copie d'un objet de type " + elementACopier.GetType() + " dans une instance de type " + GetType());
            }

            IdentifiantSegment = source.IdentifiantSegment;
        }

        #region Helper

        /// <summary>
        /// Shared by the constructor and Charger, so both start from the same empty state.
        /// </summary>
        private void Initialiser()
        {
            IdentifiantSegment = string.Empty;
        }
        #endregion

        public string Cle => "StructureChampReport";
    }
}
