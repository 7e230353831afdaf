using System;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.FW;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Data.Helper;
using MyKernel.BI.Data.Interface;
using MyKernel.BI.FW.Exception;
using MyKernel.BI.Helper;
using MyKernel.BI.Moteur.Classe;
using MyKernel.BI.Moteur.Classe.Zoom;
using MyKernel.BI.Moteur.Enumeration;
using MyKernel.BI.Moteur.Generateur;
using MyKernel.BI.Moteur.Interface;
using MyKernel.BI.Securite.Classe;
using MyPersistance.FW.Operation;
using MyPersistance.FW.Operation.Classe;
using MyPersistance.FW.Operation.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyKernel.BI.FW.Exception.Parametrage;
using MyTableur.FW.Classe;
using MyTableur.FW.Data;
using MyTableur.FW.Data.Image;
using MyTableur.FW.Excel;
using MyTableur.FW.Excel.Enumeration;
using MyTableur.FW.Excel.ExcelClosedXml;
using MyTableur.FW.Excel.ExcelClosedXml.Mapping;
using MyTableur.FW.Exception;
using MyTableur.FW.Interne.Exception;
using MyTableur.FW.Interne.Helper;
using MyTranslation.FW;
using MyTranslation.FW.Interface;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using MyBuilder.BI.BI.Helper;
using Microsoft.Extensions.Options;
using MyBuilder.Engine.Element;
using MyCore.FW.Helper;
using MyFile.Data.Fichier;
using MyIdentity.BI.MyEditeur.DatabaseInitialisation;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.BI.MyEditeur.Service;
using MyKernel.BI.BI.Exception;
using MyKernel.BI.Data;

namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// Common view of a report data source, covering either a local file source or a project
    /// source.
    /// </summary>
    public abstract partial class SourceReportBase
    {
        public abstract string Nom { get; }
        public abstract bool IsMySystem { get; }

        public virtual bool IsMultiReport => false;
        public abstract ComplementModele GetComplementModele(IModeleSource modele);
        internal abstract GestionnaireFichierSource GetGestionnaireFichier();
        public abstract ExecutionZoomBase GetExecutionZoom(IModeleSource modele);
        public abstract Utilisateur GetUtilisateurLogged();
        public abstract GestionUtilisateurs GetGestionUtilisateurs();
        public abstract SourceBase GetSource();
        public abstract RetourAvecErreur IsValide();
    }

#if SOURCE_LOCALE_AUTRE_STRUCTURE
    /// <summary>
    /// Local file source: it has no logged user and no user management, so both getters return
    /// null.
    /// </summary>
    public sealed class SourceReportLocale : SourceReportBase
    {

        private readonly SourceLocale m_SourceInterne;

        internal SourceReportLocale(SourceLocale sourceInterne)
        {
            m_SourceInterne = sourceInterne;
        }

        public override string Nom => Source.Nom;

        public SourceLocale Source => m_SourceInterne;

        public override bool IsMySystem => false;

        public override ComplementModele GetComplementModele(IModeleSource modele)
        {
            // A local source has one complement shared by all models; the model argument is
            // ignored.
            return Source.ComplementModele;
        }

        internal override GestionnaireFichierSource GetGestionnaireFichier()
        {
            return Source.Gestionnaire;
        }

        public override ExecutionZoomBase GetExecutionZoom(IModeleSource modele)
        {
            return new ExecutionZoomFichier(GetGestionnaireFichier());
        }

        public override Utilisateur GetUtilisateurLogged()
        {
            return null;
        }

        public override GestionUtilisateurs GetGestionUtilisateurs()
        {
            return null;
        }

        public override SourceBase GetSource()
        {
            return Source;
        }

        public override RetourAvecErreur IsValide()
        {
            return Source.Configuration.IsValide();
        }
    }
#endif

    /// <summary>
    /// Project source base; IsMySystem is always true for these sources.
    /// </summary>
    public abstract class SourceReportProjetBase : SourceReportBase
    {
        internal SourceReportProjetBase()
        {
        }

        public override bool IsMySystem => true;

        public abstract Projet GetProjet();

        internal abstract RetourAvecErreur<Projet> CreerProjet();

        public abstract IReadOnlyList<DossierPublied> GetDossier();
        public abstract ConfigurationServeur GetConfigurationServeur();
        public abstract PersistanceProjetBase GetPersistance();
        public abstract string GetIdLangue();

        public abstract IRetourAvecErreur ChargerModeleEtConnexion(Modele modele);
    }

    public sealed class SourceReportProjetBuilder : SourceReportProjetBase
    {
        private readonly SourceProjetBuilder m_SourceInterne;

        internal SourceReportProjetBuilder(SourceProjetBuilder sourceInterne)
        {
            m_SourceInterne = sourceInterne;
        }

        public override string Nom => SourceProjet.Nom;

        public SourceProjetBuilder SourceProjet => m_SourceInterne;

        public override Projet GetProjet()
        {
            return SourceProjet.PersistanceProjet.Projet;
        }

        internal override RetourAvecErreur<Projet> CreerProjet()
        {
            return SourceProjet.CreerProjet();
        }

        public override IReadOnlyList<DossierPublied> GetDossier()
        {
            return SourceProjet.Dossiers;
        }

        public override ConfigurationServeur GetConfigurationServeur()
        {
            return SourceProjet.Configuration;
        }

        public override PersistanceProjetBase GetPersistance()
        {
            return SourceProjet.PersistanceProjet;
        }

        public override string GetIdLangue()
        {
            return SourceProjet.IdLangue;
        }

        public override IRetourAvecErreur ChargerModeleEtConnexion(Modele modele)
        {
            return SourceProjet.ChargerModeleEtConnexion(modele);
        }

        public override bool IsMySystem => true;

        public override ComplementModele GetComplementModele(IModeleSource modele)
        {
            // A complement is created lazily and added to the source's list, so later calls for an
            // equal model return the same instance, and it is saved with the source.
            ComplementModele complement =
                SourceProjet.AdditionalModels.FirstOrDefault(x => x.IsEqualWith(modele));
            if (complement == null)
            {
                complement = new ComplementModele(modele);
                SourceProjet.AdditionalModels.Add(complement);
            }

            return complement;
        }

        internal override GestionnaireFichierSource GetGestionnaireFichier()
        {
            return SourceProjet.Gestionnaire;
        }

        public override ExecutionZoomBase GetExecutionZoom(IModeleSource modele)
        {
            EnumTypeRequeteur typeRequeteur = modele.TypeRequeteur;
            // The model's requester type is kept only for a file model without loading; any other
            // model runs with Aucun.
            if (!modele.IsModeleFichierSansChargement) typeRequeteur = EnumTypeRequeteur.Aucun;
            TimeSpan? timeOut = null;
            if (typeRequeteur == EnumTypeRequeteur.SQL)
            {
                // A timeout applies only to Sql, and that path assumes the model is a Modele;
                // another IModeleSource type would throw on the cast.
                timeOut = ((Modele) modele).GetTimeOut();
            }

            return new ExecutionZoomMySystem(SourceProjet.Configuration, SourceProjet.Produit,
                SourceProjet.PersistanceProjet, typeRequeteur, timeOut);
        }

        public override Utilisateur GetUtilisateurLogged()
        {
            return SourceProjet.UtilisateurLogged;
        }

        public override GestionUtilisateurs GetGestionUtilisateurs()
        {
            // Returns null instead of throwing when the persistence or the project is not yet
            // present.
            return SourceProjet.PersistanceProjet?.Projet?.GestionUtilisateurs;
        }

        public override SourceBase GetSource()
        {
            return SourceProjet;
        }

        public override RetourAvecErreur IsValide()
        {
            return SourceProjet.Configuration.IsValide();
        }
    }

    public sealed class SourceReportProjetClient : SourceReportProjetBase
    {
        private readonly SourceProjetClient m_SourceInterne;

        internal SourceReportProjetClient(SourceProjetClient sourceInterne)
        {
            m_SourceInterne = sourceInterne;
        }

        public override string Nom => SourceProjet.Nom;

        public SourceProjetClient SourceProjet => m_SourceInterne;

        public override Projet GetProjet()
        {
            return SourceProjet.PersistanceProjet.Projet;
        }

        internal override RetourAvecErreur<Projet> CreerProjet()
        {
            return SourceProjet.CreerProjet();
        }

        /// <summary>
        /// Reads folders straight from the project, without the builder's flattening helpers.
        /// </summary>
        public override IReadOnlyList<DossierPublied> GetDossier()
        {
            return SourceProjet.PersistanceProjet.Projet.DossierPublies;
        }

        public override ConfigurationServeur GetConfigurationServeur()
        {
            return SourceProjet.Configuration;
        }

        public override PersistanceProjetBase GetPersistance()
        {
            return SourceProjet.PersistanceProjet;
        }

        public override string GetIdLangue()
        {
            return SourceProjet.IdLangue;
        }

        public override IRetourAvecErreur ChargerModeleEtConnexion(Modele modele)
        {
            return SourceProjet.ChargerModeleEtConnexion(modele);
        }

        public override bool IsMySystem => true;

        /// <summary>
        /// Client project sources keep no model complements, so any call throws.
        /// </summary>
        public override ComplementModele GetComplementModele(IModeleSource modele)
        {
            throw new NotSupportedException();
        }

        internal override GestionnaireFichierSource GetGestionnaireFichier()
        {
            return SourceProjet.Gestionnaire;
        }

        /// <summary>
        /// Zoom execution is not available from a client project source.
        /// </summary>
        public override ExecutionZoomBase GetExecutionZoom(IModeleSource modele)
        {
            throw new NotSupportedException();
        }

        public override Utilisateur GetUtilisateurLogged()
        {
            return SourceProjet.UtilisateurLogged;
        }

        public override GestionUtilisateurs GetGestionUtilisateurs()
        {
            return SourceProjet.PersistanceProjet?.Projet?.GestionUtilisateurs;
        }

        public override SourceBase GetSource()
        {
            return SourceProjet;
        }

        public override RetourAvecErreur IsValide()
        {
            return SourceProjet.Configuration.IsValide();
        }
    }
}
