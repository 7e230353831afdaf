/*
 * Identifies one swatch colour by a colour type and a zero-based number, and compares, labels,
 * persists and copies itself by that pair. Equality and the hash both use type and number only, so
 * equal identifiers also hash alike. GetLibelle turns the number into a one-based label for each
 * type and falls back to the translated type name. Charger and Enregistrer share the same two
 * keys.
 */
using System;
using VelmeRex.BI.MyEnum.Theme;
using MyKernel.BI.Attribut;
using System.Diagnostics;
using System.Globalization;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyException.FW.Classe;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Interface;
using MyTranslation.FW;

namespace VelmeRex.BI.Classe.Theme
{
	[ClasseAutomatized(Cle = "ColorId")]
	[DebuggerDisplay("{TypeCouleur} - {_Numero}")]
	public partial class IdentifiantCouleur : ICopyable, IEnregistrable
	{
		#region Constructors

		public IdentifiantCouleur()
		{
			// Runs the virtual hook first; the other constructors chain through this(), so it
			// still comes before their assignments, and Charger calls it again before reading.
			Initialiser();
		}

		internal IdentifiantCouleur(EnumTypeCouleur typeCouleur, int numeroCouleur) : this()
		{
			TypeCouleur = typeCouleur;
			_Numero = numeroCouleur;
		}

		/// <summary>
		/// Stores the enum's underlying integer with the Independante type;
		/// GetEnumIndexCouleursIndependantes casts it back.
		/// </summary>
		internal IdentifiantCouleur(EnumIndexCouleursIndependantes indexCouleursIndependantes) : this(EnumTypeCouleur.Independante, (int)indexCouleursIndependantes)
		{
		}

		#endregion

		#region Members

		[ProprieteAutomatized(Cle = "ColorType", TypeDeCopie = EnumCasDeCopie.TypeDeBase, IsInitialiser = false)]
		public EnumTypeCouleur TypeCouleur
		{
			get;
			private set;
		}


		[ProprieteAutomatized(Cle = "Index", TypeDeCopie = EnumCasDeCopie.TypeDeBase, IsInitialiser = false)]
		private int _Numero
		{
			get;
			set;
		}

		#endregion

		#region Public

		#region Comparaison

		public bool Equals(IdentifiantCouleur other)
		{
			return !(other is null) && TypeCouleur == other.TypeCouleur && _Numero == other._Numero;
		}

		#endregion

		public static bool operator ==(IdentifiantCouleur couleur1, IdentifiantCouleur couleur2)
		{
			// Two nulls compare equal; otherwise the typed Equals is used, which returns false for
			// a null right side.
			return couleur1 is null ? couleur2 is null : couleur1.Equals(couleur2);
		}

		public static bool operator !=(IdentifiantCouleur couleur1, IdentifiantCouleur couleur2)
		{
			return !(couleur1 == couleur2);
		}

		public override bool Equals(object obj)
		{
			return obj is IdentifiantCouleur identifiantCouleur && Equals(identifiantCouleur);
		}

		public override int GetHashCode()
		{
			return HashCodeHelper.GetHashCode(TypeCouleur, _Numero);
		}

		public string GetLibelle()
		{
			try
			{
				switch (TypeCouleur)
				{
					case EnumTypeCouleur.Independante:
						return IndexCouleursIndependantesHelper.Traduire((EnumIndexCouleursIndependantes)_Numero);

					case EnumTypeCouleur.Palette:
						// Palette numbers are zero-based, so number 2 is shown as colour 3.
						return string.Format(Traduction.rs_Couleur0DeLaPalette, _Numero + 1);

					case EnumTypeCouleur.Tendance:
						// Maps number 0 to positive, 1 to neutral and 2 to negative. Number 1, for
						// example, gives the translated tendance label, a dash, then the neutral
						// label in lower case. Any other number throws, the exception is logged
						// below, and the type name is returned instead.
						string key = ((int)(_Numero + 1)) switch
						{
							1 => Traduction.rs_Positive,
							2 => Traduction.rs_Neutre,
							3 => Traduction.rs_Negative,
							_ => throw new ArgumentOutOfRangeException($@"Tendance [{_Numero + 1}] is not valid"),
						};
						return $@"{Traduction.rs_Tendance} - {key.ToLower(CultureInfo.InvariantCulture)}"; ;

					case EnumTypeCouleur.Complementaire:
						return string.Format(Traduction.rs_Couleur0Complementaires, _Numero + 1);
				}
			}
			catch (Exception ex)
			{
				Journal.EcrireException(ex);
			}

			// Reached after any logged exception and for a type that no case handles.
			return EnumTypeCouleurHelper.Traduire(TypeCouleur);
		}

		#endregion

		#region Internal

		internal IdentifiantCouleur GetWithNumberMaxParType(int numeroMaxParType)
		{
			// A value of zero would make the modulo divide by zero. NuancierBase passes zero when
			// a type is absent from its list or has no source colours.
			if (numeroMaxParType <= 0)
			{
				throw new Exception(@"Impossible de mettre les couleurs par défaut");
			}

			// Wraps the number into range while keeping the type: number 7 with a maximum of 5
			// gives number 2.
			return new IdentifiantCouleur(TypeCouleur, _Numero % numeroMaxParType);
		}

		public EnumIndexCouleursIndependantes GetEnumIndexCouleursIndependantes()
		{
			if (TypeCouleur != EnumTypeCouleur.Independante)
			{
				throw new ArgumentOutOfRangeException($@"EnumTypeCouleur [{_Numero}] n'est pas attendu");
			}

			return (EnumIndexCouleursIndependantes)_Numero;
		}

		#endregion

		#region ICopyable

		public virtual ICopyable CreerInstance()
		{
			return new IdentifiantCouleur();
		}

		#endregion

		#region IEnregistrable

		public virtual RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
		{
			Initialiser();

			RetourAvecListErreur retour = new RetourAvecListErreur();

			const string typeCou = @"TypeCou";

			// The keys must match those written by Enregistrer; each value is removed from the
			// group once it is read.
			TypeCouleur = groupe.GetProprieteAndRemove<EnumTypeCouleur>(typeCou);

			const string num = @"Num";

			_Numero = groupe.GetProprieteAndRemove<int>(num);

			return retour;
		}

		public virtual void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
		{
			const string typeCou = @"TypeCou";

			groupe.AjouterValeur(TypeCouleur, typeCou);

			const string num = @"Num";

			groupe.AjouterValeur(_Numero, num);
		}

		#endregion

		#region Copy

		public virtual void Copy(ICopyable elementACopier, CopyArgs copyArgs)
		{
			if (!(elementACopier is IdentifiantCouleur couleur))
			{
				throw new InterneException(@"Impossible de copier un " + elementACopier.GetType() + @" dans un " + GetType());
			}

			TypeCouleur = couleur.TypeCouleur;
			_Numero = couleur._Numero;
		}

		#endregion

		#region Protected

		protected virtual void Initialiser()
		{
		}

		#endregion

		#region ICopiable

		public virtual string Cle => @"ColorId";

		#endregion
	}
}
