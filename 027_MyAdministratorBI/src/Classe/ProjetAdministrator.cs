/*
 * Extends the data project for the administrator with a messenger project, a page project and a
 * default error email. All three are created once in the constructor and exposed read-only.
 * Identifier lookups fall back from the base project to the messenger project.
 */
using MyData.BI.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.Projet;
using MyKernel.BI.DynamiqueObjet;
using MyKernel.BI.Licence.Classe;
using MyKernel.BI.MyCore;
using MyKernel.BI.MyLicence;
using MyKernel.BI.MyManager.Classe;
using MyKernel.BI.Performance.Enumerators;
using MyKernel.BI.Projet;
using MyKernel.BI.Resources.Helper;
using MyKernel.BI.Securite;
using MyKernel.BI.Securite.Classe;
using MyMessenger.BI.BI.Classe;
using VelmeRex.BI.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistanceCenter.Interface.Services;
using VelmeRex.BI.Enum;

namespace MyAdministrator.BI.Classe
{
	public sealed class ProjetAdministrator : ProjetData
	{
		#region Fields
		private readonly ProjetMessenger _projetMessenger;
        private readonly ProjetPage _projetPage;

        private readonly EmailInformation _emailErreurParDefaut;
		#endregion Fields

		#region Constructors
		public ProjetAdministrator(EnumProduit produit) : base(produit)
		{
			// The messenger project receives this instance, so it works against the administrator
			// project that owns it.
			this._projetMessenger = new ProjetMessenger(this);

            // The page project is always built for EnumProduit.Administrator, whatever product the
            // constructor receives.
            this._projetPage = new ProjetPage(EnumProduit.Administrator);

            this._emailErreurParDefaut = new EmailInformation();

        }
        #endregion Constructors

        #region Properties

        public ProjetMessenger ProjetMessenger => this._projetMessenger;
        public ProjetPage ProjetPage => this._projetPage;

        public EmailInformation EmailErreurParDefaut => this._emailErreurParDefaut;

         #endregion Properties

        #region Methods
        public override IProgrammable? GetByIdentifiant(string id, IProgrammable type)
        {
            // The messenger project is searched only when the base lookup returns null, so an
            // object known to both resolves to the base one.
            return base.GetByIdentifiant(id, type)?? this.ProjetMessenger.GetByIdentifiant(id, type);
        }

        #endregion Methods
    }
}
