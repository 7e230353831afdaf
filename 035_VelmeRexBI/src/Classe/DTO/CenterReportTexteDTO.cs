/*
 * Adds two strings to CenterReportBaseDTO: HTML, serialized as "html", and CouleurFond, serialized
 * as "backgroundColor". Both move through DataContract serialization, persistence, copying and
 * reset. Charger, Enregistrer, Copy and Initialiser each handle the base members before these two.
 */
using System.Runtime.Serialization;
using VelmeRex.BI.Classe.DTO.Identite.Interface;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyPersistanceCenter.Helpers;

namespace VelmeRex.BI.Classe.DTO
{
    [DataContract]
    [ClasseAutomatized(Cle = "CenterReportTexte")]
    public sealed class CenterReportTexteDTO : CenterReportBaseDTO, ICopyable, IEnregistrable
    {
        #region Fields

        private string _htmlString;
        private string _couleurFond;

        #endregion

        #region Constructeurs

        public CenterReportTexteDTO()
        {
            Initialiser();
        }

        #endregion

        #region Proprietes

        /// <summary>
        /// HTML defaults to null, while CouleurFond defaults to an empty string. Each default
        /// appears in the attribute, Initialiser, Charger and Enregistrer, and those four places
        /// must stay matched.
        /// </summary>
        [DataMember(Name = "html")]
        [ProprieteAutomatized(Cle = "html", ValeurParDefaut = null)]
        public string HTML
        {
            get => _htmlString;
            set { _htmlString = value; }
        }

        [DataMember(Name = "backgroundColor")]
        [ProprieteAutomatized(Cle = "backgroundColor", ValeurParDefaut = "")]
        public string CouleurFond
        {
            get => _couleurFond;
            set { _couleurFond = value; }
        }

        public override ICopyable CreerInstance()
        {
            return new CenterReportTexteDTO();
        }

        /// <summary>
        /// Returns the base result unchanged when the base load fails, leaving HTML and CouleurFond
        /// as they were. Otherwise it returns a new, empty result, since nothing is added to ret.
        /// </summary>
        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur ret = new RetourAvecListErreur();
            RetourAvecListErreur retBase = base.Charger(groupe,args, isChargerDepuisGray);
            if (!retBase.IsOperationReussie)
            {
                return retBase;
            }

            HTML          = groupe.GetProprieteAndRemove(CenterReportTexteProps.html,            (string)null);
            CouleurFond   = groupe.GetProprieteAndRemove(CenterReportTexteProps.backgroundColor, string.Empty);
            return ret;
        }

        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            base.Enregistrer(groupe, args);

            groupe.AjouterValeur(HTML,              CenterReportTexteProps.html,            (string)null);
            groupe.AjouterValeur(CouleurFond,       CenterReportTexteProps.backgroundColor, string.Empty);
        }

        /// <summary>
        /// The type check follows base.Copy, so a source of another type has its base members
        /// copied before InterneException is thrown.
        /// </summary>
        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            base.Copy(elementACopier, copyArgs);
            if (!(elementACopier is CenterReportTexteDTO srcTexte))
                throw new InterneException($@"{Libelle.IrrecevableCast} '{elementACopier.GetType()}' {Libelle.Vers} '{GetType()}'");
            HTML          = srcTexte.HTML;
            CouleurFond   = srcTexte.CouleurFond;
        }

        /// <summary>
        /// Resets the base first, then sets HTML back to null and CouleurFond back to an empty
        /// string.
        /// </summary>
        protected override void Initialiser()
        {
            base.Initialiser();
            HTML          = null;
            CouleurFond   = string.Empty;
        }

        #endregion

        #region Implementation d'interface

        #region ICle

        public override string Cle => CenterClassesAutomatized.texte;

        #endregion

        #endregion
    }
}
