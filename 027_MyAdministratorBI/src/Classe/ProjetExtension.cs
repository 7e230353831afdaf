/*
 * Carries the settings and selected items for one extension export as mutable properties. The
 * constructor starts the seven List properties empty and sets the type to Commercial. The text
 * fields and the correspondence tables stay null until they are set, and two derived flags read
 * the product key and the type.
 */
using MyAdministrator.BI.MyEnum;
using VelmeRex.BI.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Securite.Classe;
using MyMessenger.BI.BI.Classe;
using System;
using System.Collections.Generic;

namespace MyAdministrator.BI.Classe
{
    /// <summary>
    /// porte les informationss lors de l'export d'une extension
    /// </summary>
    public sealed class ProjetExtension
    {
        public ProjetExtension()
        {
            this.Type =EnumTypeExportExtension.Commercial;
            this.ListeModeles = new List<ItemProjetBase>();
            this.ListeDashboards = new List<DashboardBase>();
            this.ListeDiffusions = new List<DiffusionBase>();
            this.UtilisateurGroupes = new List<UtilisateurGroupe>();
            this.ListeProgrammations = new List<Programmation>();
            this.ListeETL = new List<ProgrammeEtl>();
            this.ListeAttributs = new List<Attribut>();
        }

        public string Nom { get; set; }
        public string Version { get; set; }
        public string Description { get; set; }
        public EnumTypeExportExtension Type { get; set; }
        public string CleProduit { get; set; }
        public string Contact { get; set; }
        public bool IsExporterParamsConnexion { get; set; }


        /// <summary>
        /// Here, commercial means only that a product key is set, whatever Type says. A new
        /// instance therefore has Type Commercial but IsCommercial false until CleProduit is
        /// filled.
        /// </summary>
        public bool IsCommercial { get { return !string.IsNullOrEmpty(this.CleProduit); } }

        /// <summary>
        /// True for both the Verrouilled and the Commercial types, so only the other export types
        /// leave the extension unlocked.
        /// </summary>
        public bool IsVerrouilled => this.Type == EnumTypeExportExtension.Verrouilled ||
                                     this.Type == EnumTypeExportExtension.Commercial;


        public List<ItemProjetBase> ListeModeles { get; set; }
        public List<DashboardBase> ListeDashboards { get; set; }
        public List<DiffusionBase> ListeDiffusions { get; set; }
        public List<UtilisateurGroupe> UtilisateurGroupes { get; set; }
        public List<Programmation> ListeProgrammations { get; set; }
        public List<ProgrammeEtl> ListeETL { get; set; }
        public List<Attribut> ListeAttributs { get; set; }
        /// <summary>
        /// Unlike the lists above, the constructor does not set this, so it is null on a new
        /// instance and can hold any sequence.
        /// </summary>
        public IEnumerable<TableCorrespondance> ListeTablesCorrespondances { get; set; }
    }
}
