/*
 * Holds a formula's text together with the language it is written in, and keeps field references
 * of the form Column[id](name) in step when fields are replaced or renamed. SetTexte sends plain
 * text through MoteurTraductionChampFormule but stores text that already contains Column[
 * unchanged. The replacement methods rewrite these tokens case-insensitively and pass the result
 * back through SetTexte. SetLangueEtTraduire converts the text between languages with
 * MoteurGrammaireFormule and updates Langue only when that conversion succeeds. Enregistrer
 * converts the formula to French first, then writes FormulaByName, LangueFormule and an export
 * copy under Text; Charger reads FormulaByName, falls back to Text, and normalises the language.
 */
using System;
using System.Diagnostics;
using System.Linq;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Helper;
using MyKernel.BI.Moteur;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyTranslation.FW;
using MyTranslation.FW.MyEnum;

namespace MyKernel.BI.BI.Classe
{
	/// <summary>
	/// Ecrire une chaine de caractère selon le texte passé.
	/// Interprète cette chaine en trouvant ou non les champs selon leurs noms puis leurs alias.
	/// Aucun IdChamp n'est ajouté
	/// </summary>
	[ClasseAutomatized(Cle = "FormulaText", HasPreEnregistrer = true, HasPostEnregistrer = true, HasPostCharger = true, HasPreCharger = true)]
	[DebuggerDisplay("Texte = {TexteOrigine}, Langue = {Langue.ToString()}")]
	public sealed partial class TexteFormule : ICopyable, IEnregistrable
	{
		public const String FORMULE = "Formula";

		#region properties
		private String mTexteAFormuler;
		/// <summary>
		/// Get the property Texte
		/// </summary>
		[ProprieteAutomatized(Cle = "FormulaByName", ValeurParDefaut = "", IsChargerSiPropExiste = true)]
		public String TexteOrigine
		{
			get { return mTexteAFormuler; }
			private set { mTexteAFormuler = value; }
		}

		/// <summary>
		/// Language the text is written in. On load, the private Charger overload turns any value
		/// other than Secondaire, Fr or Aucun into Fr.
		/// </summary>
		private EnumLangue mLangueFormule;
		[ProprieteAutomatized(Cle = "LangueFormule", ValeurParDefaut = EnumLangue.Fr, IsToujoursEnregistrer = true)]
		public EnumLangue Langue
		{
			get { return mLangueFormule; }
			private set { mLangueFormule = value; }
		}
		#endregion properties


		#region methodes

		public TexteFormule()
		{
			Initialiser();
		}

		/// <summary>
		/// Chains to the parameterless constructor, so Initialiser runs before the given text and
		/// language are stored; no translation happens here.
		/// </summary>
		public TexteFormule(string formule, EnumLangue langue)
			: this()
		{
			TexteOrigine = formule;
			Langue = langue;
		}

		/// <summary>
		/// Set the property TexteFormule
		/// </summary>
		/// <param name="texteOrigine">new value for TexteFormule</param>
		public void SetTexteOrigine(string texteOrigine, EnumLangue langue)
		{
			// Unlike SetTexte, stores the text exactly as given, without any field-name
			// translation.
			TexteOrigine = texteOrigine;
			Langue = langue;
		}

		public void SetTexte(string formule, EnumLangue langue, IChampOwner owner = null)
		{
			// Uses IdentifiantVersIdentifiantNom as the default direction and wraps the owner,
			// which may be null, in a ContainerGenerateurIdentifiantChamp.
			SetTexte(formule, langue, EnumSensTraductionChamp.IdentifiantVersIdentifiantNom,
			         new ContainerGenerateurIdentifiantChamp(owner));
		}

		public void SetTexte(string formule, EnumLangue langue, EnumSensTraductionChamp sensTraductionChamp, ContainerGenerateurIdentifiantChamp owner)
		{
			// Langue is set before either branch, so it changes even when the text is stored
			// untranslated.
			Langue = langue;
			// Any occurrence of Column[, in any letter case, sends the whole text past the
			// translation engine.
			if (formule.Contains("Column[", StringComparison.OrdinalIgnoreCase))
			{
				// si utilisation de Column[, on ne peut pas traduire
				TexteOrigine = formule;
			}
			else
				TexteOrigine = MoteurTraductionChampFormule.TraduireIdentifiantEtNom(new TexteFormule(formule, langue), owner, sensTraductionChamp, null);
		}

		public void ReplaceIdentifiant(Champ champToReplace, string newId, EnumLangue langue, IChampOwner owner)
		{
			// Only the exact token carrying the field's current name is matched. For example, with
			// Identifiant "A1", Nom "Prix" and newId "B2", "Column[A1](Prix)" becomes
			// "Column[B2](Prix)", while a bare Column[A1] is left alone.
			string replaceWith = string.Format("Column[{0}]({1})", newId, champToReplace.Nom);
			string toReplace = String.Format("Column[{0}]({1})", champToReplace.Identifiant, champToReplace.Nom);
			string value = StringHelper.Remplacer(TexteOrigine, toReplace, replaceWith, StringComparison.OrdinalIgnoreCase);
			SetTexte(value, langue, owner);
		}



		public void RemplacerChamp(Champ champOrigine, Champ nouveauChamp)
		{
			// Works like ReplaceIdentifiant, but the new token takes both the identifier and the
			// name of nouveauChamp. The result is then resolved with nouveauChamp's formula
			// language and owner.
			string replaceWith = string.Format("Column[{0}]({1})", nouveauChamp.Identifiant, nouveauChamp.Nom);
			string toReplace = String.Format("Column[{0}]({1})", champOrigine.Identifiant, champOrigine.Nom);
			string value = StringHelper.Remplacer(TexteOrigine, toReplace, replaceWith, StringComparison.OrdinalIgnoreCase);
			SetTexte(value, nouveauChamp.TexteFormule.Langue, nouveauChamp.Owner);
		}

		public TexteFormule RemplacerChampParTexteFormule(Champ champOrigine, TexteFormule textOrigine)
		{
			// The clone is translated, not textOrigine, so the caller's formula is left untouched;
			// the returned clone holds the text that was inlined.
			TexteFormule clone = textOrigine.Cloner();
			if (Langue != clone.Langue)
			{
				clone.SetLangueEtTraduire(Langue);
			}
			// Three token shapes are replaced in turn: Column[id](name), then Column[id](id), then
			// a bare Column[id]. The bare form must come last, because it also matches the start
			// of the longer forms and would leave their parenthesised suffix behind.
			string value = StringHelper.Remplacer(TexteOrigine, string.Format("Column[{0}]({1})", champOrigine.Identifiant, champOrigine.Nom), clone.TexteOrigine, StringComparison.OrdinalIgnoreCase);
			value = StringHelper.Remplacer(value, string.Format("Column[{0}]({1})", champOrigine.Identifiant, champOrigine.Identifiant), clone.TexteOrigine, StringComparison.OrdinalIgnoreCase);
			value = StringHelper.Remplacer(value, string.Format("Column[{0}]", champOrigine.Identifiant), clone.TexteOrigine,StringComparison.OrdinalIgnoreCase);
			SetTexte(value, Langue, champOrigine.Owner);
			return clone;
		}


		public void RemplacerNomModelePourModeleFichier(String ancienNomModele, String nouveauNomModele)
		{
			// Direct ordinal, case-sensitive replacement that skips SetTexte, so the text is not
			// retranslated. The closing bracket in the pattern stops Column[AB] from matching
			// inside Column[ABC].
			TexteOrigine = StringHelper.Remplacer(TexteOrigine, "Column[" + ancienNomModele + "]", "Column[" + nouveauNomModele + "]", StringComparison.Ordinal);
		}

		public IRetourAvecErreur SetLangueEtTraduire(EnumLangue langue)
		{
			// Returns success at once when the language is unchanged. On a translation failure,
			// the failing result is returned and both the text and the language stay as they were.
			if (langue == Langue)
			{
				return RetourAvecErreur.OperationReussie;
			}
			RetourAvecErreur<string> retour = MoteurGrammaireFormule.TranslateFormule(TexteOrigine, Langue,
			                                                                                           langue);
			if (!retour.IsOperationReussie)
			{
				return retour;
			}
			TexteOrigine = retour.Retour;
			Langue = langue;
			return RetourAvecErreur.OperationReussie;
		}

		#endregion methodes

		#region Méthods static

		internal bool EstVide()
		{
			// A text that is null, empty or whitespace once OterDiese has been applied counts as
			// empty.
			return (String.IsNullOrWhiteSpace(TexteOrigine.OterDiese()));
		}

		/// <summary>
		/// Retours a formula interpreting : the Caption field became the name field
		/// </summary>
		/// <param name="formule"></param>
		/// <returns></returns>
		internal static String NormaliserChampsFormule(String formule)
		{
			String retVal = formule;
			// Each match from RechercherChampsDansFormule is replaced, brackets included, by the
			// part before its first '|', as the inline example shows. A match with no '|' is
			// replaced by itself.
			var cols =
				TexteFormuleHelper.RechercherChampsDansFormule(formule, true).Select(t => t.Item1);
			foreach (var item in cols)
			{ // [5253HJ4J54Y|CP]
				var ddAvec = item.AjouterCrochet();
				var dd = item.Split('|')[0].AjouterCrochet(); // [5253HJ4J54Y]
				retVal = retVal.Remplacer(ddAvec, dd, StringComparison.OrdinalIgnoreCase);
			}
			return retVal;
		}

		private void ChangerLangueVersFrFormuleSAP()
		{
			if (this.Langue != EnumLangue.Fr)
			{
				// The result is ignored, so if translation fails the text and language keep their
				// current values and are saved that way.
				this.SetLangueEtTraduire(EnumLangue.Fr);
			}
		}

		#endregion

		
		/// <summary>
		/// Create a new instance of <see cref="ICopyable"/>
		/// Can be sub-classed to use a new kind of object.
		/// </summary>
		/// <returns></returns>
		public ICopyable CreerInstance()
		{
			return new TexteFormule();
		}
		
		/// <summary>
		/// Extract <typeparamref name="T"/> object from <paramref name="groupe"/>
		/// </summary>
		/// <param name="groupe"></param>
		/// <returns></returns>
		private RetourAvecListErreur Charger(GroupePersistantDico groupe)
		{
			// Only the language is normalised; when Langue is forced to Fr, the text is not
			// translated.
			if (!this.Langue.IsIn<EnumLangue>(new EnumLangue[] { EnumLangue.Secondaire, EnumLangue.Fr, EnumLangue.Aucun }))
			{
				this.Langue = EnumLangue.Fr;
			}
			return new RetourAvecListErreur();
		}

		private void EnregistrerExport(GroupePersistantDico groupe)
		{
			// Nothing is written under Text for an empty formula. Text without Column[ goes out as
			// it is; otherwise NormaliserChampsFormule reduces each token before AjouterDiese is
			// applied.
			if (!string.IsNullOrEmpty(this.TexteOrigine))
			{
				if (!this.TexteOrigine.Contains("Column[", StringComparison.OrdinalIgnoreCase))
				{
					groupe.AjouterValeur(this.TexteOrigine.AjouterDiese(), "Text", string.Empty);
					return;
				}
				else
				{
					var str = TexteFormule.NormaliserChampsFormule(this.TexteOrigine);
					groupe.AjouterValeur(str.AjouterDiese(), "Text", string.Empty);
				}
			}
		}		
		
		private RetourAvecErreur RecupererValeursPourTraitement(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
		{
			// FormulaByName takes priority. The Text key written by EnregistrerExport is read only
			// when FormulaByName is missing or empty.
			this.TexteOrigine = groupe.GetProprieteAndRemove<String>("FormulaByName", null, string.Empty) as string;
			if (string.IsNullOrEmpty(this.TexteOrigine))
			{
				this.TexteOrigine = groupe.GetProprieteAndRemove<String>("Text", null, string.Empty) as string;
			}
			if (this.TexteOrigine != null)
			{
					this.TexteOrigine = this.TexteOrigine.OterDieseSiNecessaire();
			}
			return RetourAvecErreur.OperationReussie;
		}

		/// <summary>
		/// Extract <typeparamref name="T"/> object from <paramref name="groupe"/>
		/// </summary>
		/// <param name="groupe"></param>
		/// <returns></returns>
		public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
		{
			// Resets the text and language first, so no earlier state leaks into a partial load.
			Initialiser();
			RetourAvecListErreur retour = new RetourAvecListErreur();
			RetourAvecErreur result = RecupererValeursPourTraitement(groupe,args,isChargerDepuisGray);
			if (!result.IsOperationReussie)
			{
				retour.Add(result);
				return retour;
			}
			if (groupe.Contains("FormulaByName"))
			{
				TexteOrigine = groupe.GetProprieteAndRemove<String>("FormulaByName") as string;
			}
			// Read after the text, with Fr as the default, and then checked by the private Charger
			// overload.
			Langue = groupe.GetProprieteAndRemove<EnumLangue>("LangueFormule", null, EnumLangue.Fr);
			RetourAvecListErreur retourCharger = Charger(groupe);
			if (!retourCharger.IsOperationReussie)
			{
				retour.AddRange(retourCharger);
			}
			return retour;
		}
		
		public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
		{
			// Converts the instance itself to French before writing, so saving also changes
			// TexteOrigine and Langue in memory.
			ChangerLangueVersFrFormuleSAP();
			groupe.AjouterValeur(TexteOrigine, "FormulaByName", string.Empty);
			groupe.AjouterValeur(Langue, "LangueFormule");
			// Written after FormulaByName, so a non-empty formula is stored under both keys.
			EnregistrerExport(groupe);
		}

		/// <summary>
		/// Copy <paramref name="elementACopier"/> into the current object.
		/// The copy is generated by <see cref="IPersistanceManager{GroupePersistantDico}"/> functions.
		/// </summary>
		/// <param name="elementACopier">element to copy</param>
		public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
		{
			TexteFormule renrovanTexteFormule = elementACopier as TexteFormule;
			// A source that is not a TexteFormule raises InterneException; only the text and the
			// language are copied.
			if (renrovanTexteFormule == null)
			{
				throw new InterneException(string.Concat("Impossible de copier l'objet de type ", elementACopier.GetType(), " dans l'objet de type ", GetType()));
			}
			TexteOrigine = renrovanTexteFormule.TexteOrigine;
			Langue = renrovanTexteFormule.Langue;

		}
		
		private void Initialiser()
		{
			TexteOrigine = string.Empty;
			Langue = EnumLangue.Fr;
		}
		
		/// <summary>
		/// Get string used for managing this object.
		/// </summary>
		public string Cle
		{
			get
			{
				// Matches the Cle given in the ClasseAutomatized attribute on the class.
				return ("FormulaText");
			}
		}
	}
}
