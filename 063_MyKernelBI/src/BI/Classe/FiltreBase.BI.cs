/*
 * Abstract base for filter nodes in a composite tree, holding an identifier, an inversion flag, an
 * inheritance object and a parent group whose identifier is mirrored in GroupeParent. Constructors
 * and Charger both run the virtual Initialiser before assigning values. Enregistrer writes
 * GroupeParent, ID and IsNot into a persistence group, and Charger reads them back by key. Both
 * then pass Heritage to the group unless args is MemoryEntity.
 */
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Interface;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System.Diagnostics.CodeAnalysis;

namespace MyKernel.BI.BI.Classe;

[ClasseAutomatized(Cle = "FilterBase", HasPostEnregistrer = true, HasPostCharger = true)]
public abstract partial class FiltreBase : IMyComposite, IIdentifiableModifiable, IFiltreExecutionBase, IMyComposite<IFiltreExecutionBase, IFiltreGroupeExecution, IReadOnlyList<IFiltreExecutionBase>>, IHeritable, ICopyable, IEnregistrable
{

	protected FiltreBase() : this(string.Empty, null)
	{
	}
	protected FiltreBase(string id, FiltreGroupe parent)
	{
		Initialiser();
		Identifiant = id;
		// Assigning through the Parent setter also fills GroupeParent: a null parent gives an
		// empty string.
		Parent = parent;
	}

	#region Heritage
	[ProprieteAutomatizedAttribute(IsPersistant = false, ValeurParDefaut = $"$new {nameof(BI.Classe.Heritage)}()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
	public BI.Classe.Heritage Heritage { get; private set; }
	/// <inheritdoc />
	[ProprieteAutomatizedAttribute(Cle = "ParentGroup", CleGray = "GroupeParent", ValeurParDefaut = "")]
	public string GroupeParent { get; private set; }
	private FiltreGroupe _Parent;
	[ProprieteAutomatizedAttribute(IsPersistant = false, IsInitialiser = false, Cle = "")]
	public FiltreGroupe Parent
	{
		get => _Parent;
		set
		{
			_Parent = value;
			// Keeps the stored parent identifier in step with the object reference, so persistence
			// only needs the string.
			GroupeParent = value != null ? value.Identifiant : string.Empty;
		}
	}
	IMyGroupe? IMyComposite.Parent => Parent;
	IFiltreGroupeExecution? IMyComposite<IFiltreExecutionBase, IFiltreGroupeExecution, IReadOnlyList<IFiltreExecutionBase>>.Parent => Parent;
	#endregion
	#region ClasseFiltreBase
	/// <inheritdoc />
	[ProprieteAutomatizedAttribute(IsInitialiser = false, Cle = "ID", CleGray = "Nom", ValeurParDefaut = "")]
	public string Identifiant { get; private set; }

	void IIdentifiableModifiable.SetIdentifiant(string a)
	{
		Identifiant = a;
	}
	/// <summary>Permet de savoir si le résultat de l'exécution d'un filtre doit être inversé.</summary>
	/// <value>True si le résultat de l'exécution d'un filtre doit-être inversé</value>
	/// <remarks>
	/// Permet de faire un contraire dans une condition. Exemple (Age = 20) deviendra Non(Age = 20).
	/// Ce qui serrai équivalent à (Age != 20)
	/// </remarks>
	[ProprieteAutomatizedAttribute(Cle = "IsNot", ValeurParDefaut = false)]
	public bool IsNot { get; set; }
	#endregion

	private void Heritage_Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
	{
		// MemoryEntity saves skip the Heritage object, so only the plain properties are written
		// for that mode.
		if (args != EnumEnregistrerArgs.MemoryEntity)
			_ = groupe.AjouterIEnregistrable(args, Heritage);
	}

	private RetourAvecListErreur Heritage_Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
	{
		RetourAvecListErreur retour = new();

		if (args != EnumEnregistrerArgs.MemoryEntity)
			_ = groupe.ChargerIEnregistrable(false, args, Heritage);

		return retour;
	}
	#region Region: IEnregistrable
	public virtual RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
	{
		// Resets defaults first so a reload does not keep Heritage or IsNot values from an earlier
		// state.
		Initialiser();

		RetourAvecListErreur retourGlobal = new();

		// Only the GroupeParent string is restored here; the Parent reference is left as it was.
		GroupeParent = groupe.GetProprieteAndRemove("GroupeParent", "GroupeParent", string.Empty);
		// Falls back to the "Nom" key, matching the CleGray declared on Identifiant.
		Identifiant = groupe.GetProprieteAndRemove("ID", "Nom", string.Empty);
		IsNot = groupe.GetProprieteAndRemove<bool>("IsNot");

		RetourAvecListErreur retour4 = Heritage_Charger(groupe, args, isChargerDepuisGray);
		if (!retour4.IsOperationReussie)
		{
			retourGlobal.AddRange(retour4);
		}
		return retourGlobal;
	}
	/// <inheritdoc />
	public virtual void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
	{
		groupe.AjouterValeur(GroupeParent, "GroupeParent", string.Empty);
		groupe.AjouterValeur(Identifiant, "ID", string.Empty);
		groupe.AjouterValeur(IsNot, "IsNot", false);

		Heritage_Enregistrer(groupe, args);
	}
	#endregion Region: IEnregistrable

	#region Region: IDuplicable

	public virtual void Copy(ICopyable elementACopier, CopyArgs copyArgs)
	{
		// Any ICopyable that is not a FiltreBase throws InterneException instead of being copied
		// partially.
		if (elementACopier is not FiltreBase temp)
			throw new InterneException($"L'élément à copier {elementACopier.GetType()} n'est pas du même type que {GetType()}");

		Heritage.Copy(temp.Heritage, copyArgs);
		GroupeParent = temp.GroupeParent;
		// The Parent setter recomputes GroupeParent, overriding the line above: if temp.Parent is
		// null and temp.GroupeParent is "G1", the copy ends with an empty GroupeParent.
		Parent = temp.Parent;
		Identifiant = temp.Identifiant;
		IsNot = temp.IsNot;
	}
	#endregion
	/// <summary>
	/// Leaves Identifiant and Parent alone; the constructor sets those after this runs.
	/// </summary>
	protected virtual void Initialiser()
	{
		Heritage = new(0);
		GroupeParent = string.Empty;
		IsNot = false;
	}
	public virtual string Cle => "Filter";
}
