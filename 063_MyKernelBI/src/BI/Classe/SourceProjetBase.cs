/*
 * Base for sources backed by a project rather than a file. It reports itself as a project source
 * and sends project creation, disconnection and model loading to persistence objects supplied by
 * subclasses.
 */
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Persistance.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe
{
	[ClasseAutomatized()]
	public abstract partial class SourceProjetBase: SourceBase
	{
		/// <summary>
		/// Set only by the two product constructors. The parameterless constructor leaves the
		/// enum's default value, and Copy does not transfer it.
		/// </summary>
		private readonly EnumProduit _produit;
		
		public abstract PersistanceProjetBase                 PersistanceProjetOld { get; }
		public abstract PersistanceMySystemClientLecture      GetPersistance();
		public abstract override ICopyable CreerInstance();
		
		protected SourceProjetBase()
		{
		}

		protected SourceProjetBase(EnumProduit produit, ConfigurationMySystemLocal configuration, string nomProjet) : base(configuration, nomProjet)
		{
			_produit = produit;
		}

		protected SourceProjetBase(EnumProduit produit, ConfigurationServeur configuration, string nomProjet) : base(configuration, nomProjet)
		{
			_produit = produit;
		}

		/// <inheritdoc />
		public EnumProduit Produit => _produit;

		/// <inheritdoc />
		public virtual RetourAvecErreur<Projet> CreerProjet()
		{
			// Delegates to PersistanceProjetOld, passing a null argument.
			return PersistanceProjetOld.CreerProjet(null);
		}

		/// <inheritdoc />
		public virtual IRetourAvecErreur Deconnecter(bool isDeconnecterService)
		{
			return PersistanceProjetOld.Deconnecter(isDeconnecterService);
		}


		/// <inheritdoc />
		public virtual IRetourAvecErreur ChargerModeleEtConnexion(Modele modele, bool isForcer = false)
		{
			// Optimisation is switched on only if it was off, and switched back off afterwards
			// only in that case, so a caller that had already enabled it finds it still enabled.
			var isActiverOptimisationChargement = !modele.IsOptimisationChargementActived;
			if (isActiverOptimisationChargement)
			 	modele.ActiverOptimisationChargement();

			var retour = PersistanceProjetHelper.ChargerModeleEtConnexion(GetProjet(), GetPersistance(), modele, isForcer);
			if (isActiverOptimisationChargement)
			 	modele.DesactiverOptimisationChargement();

			return retour;
		}

		/// <inheritdoc />
		public override bool IsSourceFichier()
		{
			return false;
		}

		/// <inheritdoc />
		public override bool IsSourceProjet()
		{
			return true;
		}

		/// <inheritdoc />
		public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
		{
			// Only base fields are copied; Produit keeps the value set by this instance's own
			// constructor.
			base.Copy(elementACopier, copyArgs);
		}
	}
}
