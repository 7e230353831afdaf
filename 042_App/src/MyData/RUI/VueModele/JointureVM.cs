/*
 * Wraps a join between two tables of a construction model so that the UI can bind to it. It
 * exposes the join type, its colour, its displayed text and its extra filter. Every setter writes
 * through to the bound join object, raises change notifications for each property derived from
 * what changed, and re-runs the validation rules. The index rule and the formula rule are checked
 * as soon as the object is built. Changes to either field also start an asynchronous check of
 * their column types, and a change of join type makes the parent model refresh its joins.
 */
using System.Drawing;
using System.Linq;
using MyCore.FW.Extensions;
using MyCore.FW.Helper;
using MyData.RUI.VueModele.Interface;
using MyData.RUI.VueModele.Regles;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur;
using MyKernel.BI.Moteur.Generateur;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;
using MyTranslation.FW;

namespace MyData.RUI.VueModele
{
	public sealed partial class JointureVM : SelectedBaseVM<Jointure>, IJointureInformation
	{
		#region Constructeurs

		/// <summary>
		/// The rules receive this instance, so the tables and the model must be stored first; the
		/// preview colour is set last, once the inherited state can be read.
		/// </summary>
		public JointureVM(Jointure jointure, TableVM table1, TableVM table2, ConstructionModeleVM modeleVM, ISelecteur selecteur, bool isLienVirtuel) : base(jointure, selecteur)
		{
			this.firstTable = table1;
			this.secondTable = table2;
			this.modeleVM = modeleVM;
			this.lienVirtuel = isLienVirtuel;

			this.regleIndexJointure = new RegleIndexationJointure(this, modeleVM, true);
			this.RegleIndexJointure.Verifier();
			this.regleInformationTypeChamp = new RegleInformationJointureTypeChamp(this, modeleVM);
			this.regleFormuleValide = new RegleFormuleJointureValide(this);
			this.RegleFormuleJointureValide.Verifier();

			this.ApercuCouleur = this.Couleur;
		}

		#endregion
		
		#region Proprietes

		private readonly ConstructionModeleVM modeleVM;

		private TableVM firstTable;
		/// <summary>
		/// The property-name strings used for change notifications are resolved once per type from
		/// member expressions, so renaming a property keeps its notifications in step.
		/// </summary>
		private static readonly string Table1Name = ReflexionHelper<JointureVM>.GetNomMembreAvecAjout(e => e.Table1);
		/// <summary>
		/// Texte is built from the table's alias and field, so replacing the table raises Texte as
		/// well and revalidates the formula.
		/// </summary>
		public TableVM Table1
		{
			get { return this.firstTable; }
			set
			{
				this.firstTable = value;
				this.OnPropertyChanged(Table1Name);
				this.OnPropertyChanged(TexteName);
				this.RegleFormuleJointureValide.Verifier();
			}
		}

		private TableVM secondTable;
		private static readonly string Table2Name = ReflexionHelper<JointureVM>.GetNomMembreAvecAjout(e => e.Table2);
		public TableVM Table2
		{
			get { return this.secondTable; }
			set
			{
				this.secondTable = value;
				this.OnPropertyChanged(Table2Name);
				this.OnPropertyChanged(TexteName);
				this.RegleFormuleJointureValide.Verifier();
			}
		}

		internal static readonly string Champ1Name = ReflexionHelper<JointureVM>.GetNomMembreAvecAjout(e => e.Champ1);
		public ChampTableVM Champ1
		{
			get
			{
				var table = this.firstTable;
				if (table is null)
				{
					return null;
				}

				// Builds fresh field view models from the table on every read and picks the one
				// whose SQL name matches the bound first field. It returns null when no field
				// matches.
				return ChampTableFilters.CreateChampVM(table.Champs, false).OfType<ChampTableVM>().FirstOrDefault(e => e.ObjetBinded.NomSQL == this.ObjetBinded.Champ1.NomSQL);
			}
		}

		internal static readonly string Champ2Name = ReflexionHelper<JointureVM>.GetNomMembreAvecAjout(e => e.Champ2);
		public ChampTableVM Champ2
		{
			get
			{
				var table = this.secondTable;
				if (table is null)
				{
					return null;
				}

				return ChampTableFilters.CreateChampVM(table.Champs, false).OfType<ChampTableVM>().FirstOrDefault(e => e.ObjetBinded.NomSQL == this.ObjetBinded.Champ2.NomSQL);
			}
		}

		private static readonly string CouleurName = ReflexionHelper<JointureVM>.GetNomMembreAvecAjout(e => e.Couleur);
		public Color Couleur
		{
			get
			{
				// A join inherited from a locked parent keeps its colour but is drawn with alpha
				// 100 out of 255, so it looks faded next to the model's own joins.
				return this.IsHerited ? Color.FromArgb(100, this.ObjetBinded.Couleur) : this.ObjetBinded.Couleur;
			}
			set
			{
				this.ObjetBinded.Couleur = value;
				this.ApercuCouleur = value;
				this.OnPropertyChanged(CouleurName);
			}
		}

		private Color apercuCouleur;
		internal static readonly string ApercuCouleurName = ReflexionHelper<JointureVM>.GetNomMembreAvecAjout(e => e.ApercuCouleur);
		/// <summary>
		/// Holds a colour separate from the stored one so the UI can show a preview without writing
		/// to the join. It is reset whenever Couleur is set.
		/// </summary>
		public Color ApercuCouleur
		{
			get { return this.apercuCouleur; }
			set
			{
				this.apercuCouleur = value;
				this.OnPropertyChanged(ApercuCouleurName);
			}
		}

		internal static readonly string IsLienVirtuelName = ReflexionHelper<JointureVM>.GetNomMembreAvecAjout(e => e.IsLienVirtuel);
		private bool lienVirtuel;

		public bool IsLienVirtuel
		{
			get
			{
				return this.lienVirtuel;
			}
			set
			{
				this.lienVirtuel = value;
				this.OnPropertyChanged(IsLienVirtuelName);
				this.RegleFormuleJointureValide.Verifier();
			}
		}

		internal static readonly string IsExterne1Name = ReflexionHelper<JointureVM>.GetNomMembreAvecAjout(e => e.IsExterne1);
		public bool IsExterne1
		{
			get
			{
				// The first side is outer for a left or full join. Setting the flag moves between
				// Simple and Gauche, or between Droite and Totale, so the state of the other side
				// is kept.
				return this.Type.IsIn(EnumJointure.Gauche, EnumJointure.Totale);
			}
			set
			{
				if (value != this.IsExterne1)
				{
					if (value)
					{
						if (this.Type == EnumJointure.Simple)
						{
							// For example, a Simple join becomes Gauche. A Droite join becomes
							// Totale, after which both outer flags read true.
							this.Type = EnumJointure.Gauche;
						}
						else if (this.ObjetBinded.Type == EnumJointure.Droite)
						{
							this.Type = EnumJointure.Totale;
						}
					}
					else
					{
						if (this.Type == EnumJointure.Gauche)
						{
							this.Type = EnumJointure.Simple;
						}
						else if (this.ObjetBinded.Type == EnumJointure.Totale)
						{
							this.Type = EnumJointure.Droite;
						}
					}

					this.OnPropertyChanged(TypeName);
					this.OnPropertyChanged(IsExterne1Name);
				}
			}
		}

		internal static readonly string IsExterne2Name = ReflexionHelper<JointureVM>.GetNomMembreAvecAjout(e => e.IsExterne2);
		public bool IsExterne2
		{
			get
			{
				// Mirrors IsExterne1 for the second side, which is outer for a right or full join.
				// For example, with Type Gauche, setting this to true yields Totale, and clearing
				// it again returns Gauche.
				return this.Type.IsIn(EnumJointure.Droite, EnumJointure.Totale);
			}
			set
			{
				if (value != this.IsExterne2)
				{
					if (value)
					{
						if (this.Type == EnumJointure.Simple)
						{
							this.Type = EnumJointure.Droite;
						}
						else if (this.Type == EnumJointure.Gauche)
						{
							this.Type = EnumJointure.Totale;
						}
					}
					else
					{
						if (this.Type == EnumJointure.Droite)
						{
							this.Type = EnumJointure.Simple;
						}
						else if (this.Type == EnumJointure.Totale)
						{
							this.Type = EnumJointure.Gauche;
						}
					}

					this.OnPropertyChanged(TypeName);
					this.OnPropertyChanged(IsExterne2Name);
				}
			}
		}

		internal static readonly string FiltreTexteName = ReflexionHelper<JointureVM>.GetNomMembreAvecAjout(e => e.FiltreTexte);
		public string FiltreTexte
		{
			get
			{
				// With no active filter the text is empty. The protection checks come next, so a
				// protected model hides the filter's content behind a message naming the extension
				// or the model.
				if (!this.HasFiltre)
				{
					return string.Empty;
				}

				var modele = this.modeleVM.ObjetBinded;
				if (modele.InfoExtension.IsLicenceCommerciale)
				{
					return string.Format(Traduction.rs_JointureProtegedParExtension0, modele.InfoExtension.NomExtension);
				}
				if (modele.InfoExtension.Heritage.IsItemVerrouilled)
				{
					return string.Format(Traduction.rs_JointureProtegedParModele0, modele.Nom);
				}

				// Generates the formula text of the filter group, sets it to the language selected
				// in the model, and then turns field identifiers into display names for the
				// model's project.
				var texte = new TexteFormule(GenerateurTexteFormuleFiltre.GenererTexteFormuleFiltreGroupe(this.ObjetBinded.FiltresSupp));
				texte.SetLangueEtTraduire(this.modeleVM.SelecteurProprieteLangue.ObjetBinded);

				return MoteurTraductionChampFormule.TraduireIdentifiantEtNom(texte, new ContainerGenerateurIdentifiantChamp(this.modeleVM.ObjetBinded), EnumSensTraductionChamp.IdentifiantVersNom, this.modeleVM.ObjetBinded.GetProjet());
			}
		}

		internal static readonly string HasFiltreName = ReflexionHelper<JointureVM>.GetNomMembreAvecAjout(e => e.HasFiltre);
		public bool HasFiltre
		{
			get
			{
				return this.ObjetBinded.FiltresSupp.HasFiltreActif();
			}
		}

		public bool IsHerited
		{
			get
			{
				return this.ObjetBinded.Heritage.IsItemVerrouilled;
			}
		}

		private static readonly string TexteName = ReflexionHelper<JointureVM>.GetNomMembreAvecAjout(e => e.Texte);
		public string Texte
		{
			get
			{
				var modele = this.modeleVM.ObjetBinded;
				// The message replaces the whole text only when the model is under a commercial
				// licence and this join is inherited and locked.
				if (modele.InfoExtension.IsLicenceCommerciale && this.ObjetBinded.Heritage.IsItemVerrouilled)
				{
					return string.Format(Traduction.rs_JointureProtegedParExtension0, modele.InfoExtension.NomExtension);
				}

				var containerGenerateur = new ContainerGenerateurIdentifiantChamp(modele);
				var projetModele = modele.GetProjet();
				// A side shows "alias.fieldname" only when its table and matching field both exist
				// and no custom formula is set. Otherwise the custom formula is translated from
				// identifiers to names, so a side with no resolvable field still produces text.
				var nomTable1 = this.Table1 is not null && this.Champ1 is not null && !this.ObjetBinded.IsFormule1Perso ? this.Table1.Alias + "." + this.Champ1.Nom
																																: MoteurTraductionChampFormule.TraduireIdentifiantEtNom(this.ObjetBinded.FormulePersonnalised1, containerGenerateur, EnumSensTraductionChamp.IdentifiantVersNom, projetModele);
				var operateur = this.ObjetBinded.Operateur.GetLibelle(true, true);
				var nomTable2 = this.Table2 is not null && this.Champ2 is not null && !this.ObjetBinded.IsFormule2Perso ? this.Table2.Alias + "." + this.Champ2.Nom
																																: MoteurTraductionChampFormule.TraduireIdentifiantEtNom(this.ObjetBinded.FormulePersonnalised2, containerGenerateur, EnumSensTraductionChamp.IdentifiantVersNom, projetModele);

				// The result joins the two sides around the operator's label, for example an alias
				// and field on the left, then the operator text, then the second side.
				return nomTable1 + operateur + nomTable2;
			}
		}

		private static readonly string TypeName = ReflexionHelper<JointureVM>.GetNomMembreAvecAjout(e => e.Type);
		public EnumJointure Type
		{
			get
			{
				return this.ObjetBinded.Type;
			}
			set
			{
				this.ObjetBinded.Type = value;
				this.OnPropertyChanged(TypeName);
				this.OnPropertyChanged(IsExterne1Name);
				this.OnPropertyChanged(IsExterne2Name);
				// Both outer flags are derived from Type, so they are notified with it. The parent
				// model is then asked to refresh its joins.
				this.modeleVM.ActualiserJointures();
			}
		}

		public bool IsFiltreJointureGered
		{
			get
			{
				return this.ObjetBinded.IsFiltreJointureGeree;
			}
		}

		private readonly RegleFormuleJointureValide regleFormuleValide;
		public RegleFormuleJointureValide RegleFormuleJointureValide
		{
			get { return this.regleFormuleValide; }
		}

		internal static readonly string RegleIndexJointureName = ReflexionHelper<JointureVM>.GetNomMembreAvecAjout(e => e.RegleIndexJointure);
		private readonly RegleIndexationJointure regleIndexJointure;
		public RegleIndexationJointure RegleIndexJointure
		{
			get { return this.regleIndexJointure; }
		}

		internal static readonly string InformationChampTypeDifferentName = ReflexionHelper<JointureVM>.GetNomMembreAvecAjout(e => e.InformationChampTypeDifferent);
		private readonly RegleInformationJointureTypeChamp regleInformationTypeChamp;
		public RegleInformationJointureTypeChamp InformationChampTypeDifferent
		{
			get { return this.regleInformationTypeChamp; }
		}

		#endregion

		#region Methodes

		internal void OnChamp1Changed(IChampSQL champ)
		{
			// The join object is updated before the notifications go out, so the bindings for
			// Champ1 and Texte read the new field. The type check runs asynchronously, while the
			// formula check runs at once.
			this.ObjetBinded.Champ1 = champ;
			this.OnPropertyChanged(Champ1Name);
			this.OnPropertyChanged(TexteName);
			this.InformationChampTypeDifferent?.VerifierAsync();
			this.RegleFormuleJointureValide.Verifier();
		}

		internal void OnChamp2Changed(IChampSQL champ)
		{
			this.ObjetBinded.Champ2 = champ;
			this.OnPropertyChanged(Champ2Name);
			this.OnPropertyChanged(TexteName);
			this.InformationChampTypeDifferent?.VerifierAsync();
			this.RegleFormuleJointureValide.Verifier();
		}

		internal void CopierFiltres(FiltreGroupe filtres)
		{
			((FiltreBase)this.ObjetBinded.FiltresSupp).Copy(filtres, CopyArgs.Defaut);
			this.OnPropertyChanged(FiltreTexteName);
			this.OnPropertyChanged(HasFiltreName);
			this.RegleFormuleJointureValide.Verifier();
		}

		internal void OnTexteChanged()
		{
			// Texte also depends on values that this class does not watch, such as a table's
			// alias, so other code can call this to refresh the displayed text.
			this.OnPropertyChanged(TexteName);
		}

		public EnumChamp GetTypeChampFormule1()
		{
			// The field type of a formula depends on the whole model, so the model object is
			// passed to the join.
			return this.ObjetBinded.GetTypeChampFormule1(this.modeleVM.ObjetBinded);
		}

		public EnumChamp GetTypeChampFormule2()
		{
			return this.ObjetBinded.GetTypeChampFormule2(this.modeleVM.ObjetBinded);
		}

		bool IJointureInformation.HasFiltre()
		{
			return this.ObjetBinded.FiltresSupp.HasFiltreActif();
		}

		public Champ? GetChamp1()
		{
			// Null when the table is missing or no field matches the stored SQL name.
			return this.Champ1?.ObjetBinded;
		}

		public Champ? GetChamp2()
		{
			return this.Champ2?.ObjetBinded;
		}

		#endregion
	}
}
