using MyCore.FW.Classe;
using GalroVik.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;

namespace MyKernel.BI.BI.Classe
{
	/// <summary>
	/// Une valeur et son heritage
	/// </summary>
	public sealed class ValeurHeritable<T> : IHeritable, MyKernel.BI.BI.Interface.ICopyable
	{

		/// <summary>
		/// <inheritdoc cref="Valeur"/>
		/// </summary>
		private T fValeur;

		/// <summary>
		/// <inheritdoc cref="Heritage"/>
		/// </summary>
		private Heritage fHeritage;

		private ValeurHeritable()
		{
			// This starts at inheritance level 0, the level the single-argument constructor relies
			// on.
			this.SetHeritage(new Heritage(0));
			this.Valeur = default(T);
		}
		/// <summary>
		/// Valeur par defaut niveau héritage 0
		/// </summary>
		/// <param name="valeur"></param>
		public ValeurHeritable(T valeur) : this()
		{
			this.Valeur = valeur;
		}

		/// <summary>
		/// Constructeur normale.
		/// </summary>
		/// <param name="valeur"></param>
		/// <param name="niveauHeritage"></param>
		public ValeurHeritable(T valeur, int niveauHeritage)
		{
			// This does not chain to the private constructor, so the given level is used instead
			// of 0.
			this.Valeur = valeur;
			this.SetHeritage(new Heritage(niveauHeritage));
		}

		/// <summary>
		/// la valeur.
		/// </summary>
		public T Valeur
		{
			get
			{
				return this.fValeur;
			}
			set
			{
				this.fValeur = value;
			}
		}

		/// <summary>
		/// Infos sur lheritage
		/// </summary>
		public Heritage Heritage
		{
			get
			{
				return this.fHeritage;
			}
		}

		private void SetHeritage(Heritage heritage)
		{
			this.fHeritage = heritage;
		}

		/// <inheritdoc />
		public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
		{
			if (elementACopier is not ValeurHeritable<T> autre)
			{
				throw new InterneException("Tentative de copier un objet " + elementACopier.GetType() + " dans un objet " + this.GetType());
			}
			this.Valeur = autre.Valeur;
			// The level is copied into a Heritage of its own, so raising one value's level
			// leaves the other's as it is.
			this.SetHeritage(new Heritage(autre.Heritage.GetNiveauHeritage()));
		}

		/// <inheritdoc />
		public ICopyable CreerInstance()
		{
			// The private constructor gives default(T) at level 0 until Copy fills in the values.
			return new ValeurHeritable<T>();
		}
	}
}
