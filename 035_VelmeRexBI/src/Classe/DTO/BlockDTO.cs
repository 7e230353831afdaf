using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;

using MyException.FW.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyCore.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.Classe;

using System.Runtime.Serialization;

namespace VelmeRex.BI.Classe.DTO
{
    /// <summary>
    /// représente un block dans un tableau de bord ou il n'y a pas d'onglet
    /// </summary>
    [DataContract]
    [ClasseAutomatized(Cle = "Block", HasPostCharger = true, HasPreEnregistrer = true)]
    public sealed partial class BlockDTO : ICopyable, IEnregistrable
    {
        #region Attributs privées

        /// <summary>
        /// ligne ou commence le block
        /// est a 0 par defaut
        /// </summary>
        /// <value>La ligne.</value>
        [DataMember(Name = "row")]
        [ProprieteAutomatized(Cle = "row", ValeurParDefaut = 0)]
        public int Row { get; set; }

        /// <summary>
        /// colonne ou commence le block
        /// est a 0 par defaut
        /// </summary>
        /// <value>La colonne.</value>
        [DataMember(Name = "column")]
        [ProprieteAutomatized(Cle = "column", ValeurParDefaut = 0)]
        public int Column { get; set; }

        /// <summary>
        /// nouveau nombre de row que prend le block
        /// </summary>
        /// <value>The rowspan.</value>
        [DataMember(Name = "rowSpan")]
        [ProprieteAutomatized(Cle = "rowSpan", ValeurParDefaut = 0)]
        public int RowSpan { get; set; }

        /// <summary>
        /// Nouveau nombre de column que prend le block
        /// </summary>
        /// <value>The columnspan.</value>
        [DataMember(Name = "columnSpan")]
        [ProprieteAutomatized(Cle = "columnSpan", ValeurParDefaut = 0)]
        public int ColumnSpan { get; set; }

        /// <summary>
        /// index du block pour la version mobile
        /// </summary>
        /// <value>The index mobile.</value>
        [DataMember(Name = "indexMobile")]
        [ProprieteAutomatized(Cle = "indexMobile", ValeurParDefaut = -1)]
        public int IndexMobile { get; set; }

        /// <summary>
        /// report utilisé par ce bloc
        /// </summary>
        /// <value>Le rapport.</value>
        [DataMember(Name = "report")]
        [ProprieteAutomatized(Cle = "report", ConditionCharger = "false", ConditionEnregistrer = "false", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public CenterReportBaseDTO? Report { get; set; }

        /// <summary>
        /// exportation autorisée
        /// </summary>
        /// <value><c>true</c> if this instance is export autorised; otherwise, <c>false</c>.</value>
        [DataMember(Name = "authorizedExport")]
        [ProprieteAutomatized(Cle = "authorizedExport", ValeurParDefaut = false)]
        public bool IsExportAutorised { get; set; }

        #endregion Attributs privées

        #region Constructeurs

        /// <summary>
        /// Initializes a new instance of the <see cref="BlockDTO"/> class.
        /// </summary>
        public BlockDTO()
        {
            // Every instance starts from the same defaults that Charger restores, so a fresh block
            // and a block loaded from an empty group are identical: position and spans 0,
            // IndexMobile -1, no report, export off.
            Initialiser();
        }

        #endregion Constructeurs

        #region Méthodes

        /// <summary>
        /// postcharger pour le report
        /// </summary>
        /// <param name="groupe">Groupe.</param>
        /// <param name="args">Arguments.</param>
        private void PostCharger(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // Saving hands the current Report to the helper before the scalar values are written;
            // Report is null after Initialiser, so the helper receives null when no report was
            // loaded.
            CHelp.PostChargerIEnregistrable(groupe, Report, args);
        }

        /// <summary>
        /// préenregistrer pour les report
        /// </summary>
        /// <returns>The enregistrer.</returns>
        /// <param name="groupe">Groupe.</param>
        /// <param name="args">Arguments.</param>
        /// <param name="isChargerDepuisGray">If set to <c>true</c> is charger grapt.</param>
        private RetourAvecListErreur PreEnregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur retour = new RetourAvecListErreur();

            // The report is read from the same group as the block's own values, after those values
            // have been removed from it.
            RetourAvecErreur<CenterReportBaseDTO> report = CenterReportBaseDTO.TryChargerCenterReportBase(groupe, args);
            // Report is replaced only on success; on failure it keeps its previous value, which is
            // null when called from Charger.
            if (report.TryGetRetour(out CenterReportBaseDTO? rapportReturn))
            {
                Report = rapportReturn;
            }
            else
            {
                // A report that fails to load does not stop the block from loading; the error is
                // only added to the returned list.
                retour.Add(report);
            }

            // An empty list means the report loaded; callers check IsOperationReussie.
            return retour;
        }

        #endregion Méthodes

        #region ICopyable implementation

        /// <summary>
        /// Creer the instance.
        /// </summary>
        public ICopyable CreerInstance()
        {
            return new BlockDTO();
        }

        #endregion ICopyable implementation

        #region IEnregistrable implementation

        /// <summary>
        /// Charger the specified groupe, args and isChargerDepuisGray.
        /// </summary>
        /// <param name="groupe">Groupe.</param>
        /// <param name="args">Arguments.</param>
        /// <param name="isChargerDepuisGray">If set to <c>true</c> is charger depuis gray.</param>
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Resetting first means any key missing from the group leaves its default rather than
            // a value from an earlier load.
            Initialiser();

            RetourAvecListErreur retour = new RetourAvecListErreur();

            // Each value is removed from the group as it is read, so the keys left over are what
            // the report loader sees next.
            Row = groupe.GetProprieteAndRemove(Nom.PROPRIETE_ROW, null, 0);
            Column = groupe.GetProprieteAndRemove(Nom.PROPRIETE_COLUMN, null, 0);
            RowSpan = groupe.GetProprieteAndRemove(Nom.PROPRIETE_ROWSPAN, null, 0);
            ColumnSpan = groupe.GetProprieteAndRemove(Nom.PROPRIETE_COLUMNSPAN, null, 0);
            // The fallback -1 must match both Initialiser and Enregistrer so that a block with no
            // mobile index survives a save and reload unchanged.
            IndexMobile = groupe.GetProprieteAndRemove(Nom.PROPRIETE_INDEXMOBILE, null, -1);
            IsExportAutorised = groupe.GetProprieteAndRemove(Nom.PROPRIETE_ISEXPORTAUTORISED, null, false);

            // Called with the reset instance, so Report ends up null unless the report in the
            // group loads.
            RetourAvecListErreur pRetour = PreEnregistrer(groupe, args, isChargerDepuisGray);
            if (!pRetour.IsOperationReussie)
            {
                retour.AddRange(pRetour);
            }

            return retour;
        }

        /// <summary>
        /// Enregistrer the specified groupe and args.
        /// </summary>
        /// <param name="groupe">Groupe.</param>
        /// <param name="args">Arguments.</param>
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // The report is processed before the block writes its own values into the group.
            PostCharger(groupe, args);

            // The last argument is the default passed for each key; it matches the fallback used
            // in Charger, so the two stay consistent across a save and reload.
            groupe.AjouterValeur(Row, Nom.PROPRIETE_ROW, 0);
            groupe.AjouterValeur(Column, Nom.PROPRIETE_COLUMN, 0);
            groupe.AjouterValeur(RowSpan, Nom.PROPRIETE_ROWSPAN, 0);
            groupe.AjouterValeur(ColumnSpan, Nom.PROPRIETE_COLUMNSPAN, 0);
            groupe.AjouterValeur(IndexMobile, Nom.PROPRIETE_INDEXMOBILE, -1);
            groupe.AjouterValeur(IsExportAutorised, Nom.PROPRIETE_ISEXPORTAUTORISED, false);
        }

        /// <summary>
        /// Gets the cle.
        /// </summary>
        /// <value>The cle.</value>
        public string Cle => Nom.BLOCK;

        /// <summary>
        /// Copy the specified elementACopier and copyArgs.
        /// </summary>
        /// <param name="elementACopier">Element a copie.</param>
        /// <param name="copyArgs">Copy arguments.</param>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // Copying between different types is an internal error, not a silent no-op.
            if ((elementACopier is not BlockDTO copieBlock))
            {
                throw new InterneException(ExceptionMessage.CONVERSION_ICOPIABLE_IMPOSSIBLE + elementACopier.GetType() + ExceptionMessage.VERS + GetType());
            }

            Row = copieBlock.Row;
            Column = copieBlock.Column;
            RowSpan = copieBlock.RowSpan;
            ColumnSpan = copieBlock.ColumnSpan;
            IndexMobile = copieBlock.IndexMobile;
            // The report is cloned into a new instance of its own type, so the copy never shares it
            // with the source block.
            Report = copieBlock.Report?.Cloner(copyArgs);
            // Scalar fields are copied by value; only the report goes through Copy.
            IsExportAutorised = copieBlock.IsExportAutorised;
        }

        /// <summary>
        /// Initialiser this instance.
        /// </summary>
        private void Initialiser()
        {
            // These values must match the defaults used in Charger and Enregistrer.
            Row = 0;
            Column = 0;
            RowSpan = 0;
            ColumnSpan = 0;
            IndexMobile = -1;
            Report = null;
            IsExportAutorised = false;
        }

        #endregion IEnregistrable implementation
    }
}
