/*
 * Holds the collaboration state of a project item: the modifier's token, a used flag and a set of
 * blocking tokens. None of this is persisted: Enregistrer writes nothing, and Charger only resets
 * the modifier and the flag. Copy takes the modifier and flag and adds the source's blockers to
 * the existing ones. ConteneurCollaboratifDataContractBase carries the identifier, parent
 * identifier, modifier token, used flag and the item as a binary group for data-contract
 * serialization.
 */
namespace MyKernel.BI.BI.Classe;

using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

[ClasseAutomatized(Cle = "ConteneurCollaboratif", HasPostCopy = true)]
public sealed class ConteneurCollaboratif : ICopyable, IEnregistrable
	{
	private readonly HashSet<Jeton> mBloqueurs;
	private Jeton mModificateur;
	private bool mIsUtilised;

	public ConteneurCollaboratif()
		{
		// Initialiser touches only the modifier and the flag, so calling it before the set exists
		// is fine.
		Initialiser();
		// JetonComparer decides when two tokens count as the same blocker.
		mBloqueurs = new HashSet<Jeton>(new JetonComparer());
		}

	[ProprieteAutomatized(IsPersistant = false)]
	public Jeton Modificateur
		{
		get { return mModificateur; }
		set { mModificateur = value; }
		}

	[ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = false)]
	public bool IsUtilised
		{
		get { return mIsUtilised; }
		set { mIsUtilised = value; }
		}

	public bool IsBloqued
		{
		// The container counts as blocked while at least one blocker remains.
		get { return mBloqueurs.Any(); }
		}

	public void AddBloqueur(Jeton bloqueur)
		{
		// Adding a token already in the set has no effect.
		mBloqueurs.Add(bloqueur);
		}

	public void RemoveBloqueur(Jeton bloqueur)
		{
		mBloqueurs.Remove(bloqueur);
		}

	private void CopierDepuis(ConteneurCollaboratif elementACopier)
		{
		// Blockers are added to the current set without clearing it, so the result is the union of
		// both sets.
		foreach (var bloqueur in elementACopier.mBloqueurs)
			{
			AddBloqueur(bloqueur);
			}
		}
	public ICopyable CreerInstance()
		{
		return new ConteneurCollaboratif();
		}

	public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
		{
		// The group's content is ignored. Only the modifier and the flag are reset, and the
		// blockers remain.
		Initialiser();
		return new RetourAvecListErreur();
		}

	public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
		{
		}

	public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
		{
		var pConteneurCollaboratif = elementACopier as ConteneurCollaboratif;
		if (pConteneurCollaboratif == null)
			{
			throw new InterneException("Impossible de copier un objet de type " + elementACopier.GetType() + " dans un objet de type " + GetType());
			}

		// The modifier token reference is shared with the source, not duplicated.
		Modificateur = pConteneurCollaboratif.Modificateur;
		IsUtilised = pConteneurCollaboratif.IsUtilised;

		CopierDepuis(pConteneurCollaboratif);
		}

	private void Initialiser()
		{
		Modificateur = null;
		IsUtilised = false;
		}

   public string Cle
		{
		get { return "ConteneurCollaboratif"; }
		}
	}
/// <summary>
/// The serialized names (Id, ParentId, Modifier, IsUsed, Item) differ from the property names. The
/// KnownType entries let the serializer accept the two derived classes wherever this base type is
/// declared.
/// </summary>
[DataContract(Name = "CollaborativeContainer", Namespace = "TelbeZa.DataContract")]
[KnownType(typeof(ConteneurCollaboratifDataContractData))]
[KnownType(typeof(ConteneurCollaboratifDataContractMessenger))]
public abstract class ConteneurCollaboratifDataContractBase
	{
	private string mIdentifiant;
	private string mIdentifiantParent;
	private Jeton mJetonModificateur;
	private bool mIsUtilised;
	private GroupePersistantBinaire mItem;

	protected ConteneurCollaboratifDataContractBase(string identifiant, string idParent, Jeton jetonModificateur, bool isUtilised, GroupePersistantBinaire item)
		{
		Identifiant = identifiant;
		IdentifiantParent = idParent;
		JetonModificateur = jetonModificateur;
		IsUtilised = isUtilised;
		Item = item;
		}

	[DataMember(Name = "Id")]
	public string Identifiant
		{
		get { return mIdentifiant; }
		set { mIdentifiant = value; }
		}
	
	[DataMember(Name = "ParentId")]
	public string IdentifiantParent
		{
		get { return mIdentifiantParent; }
		set { mIdentifiantParent = value; }
		}

	[DataMember(Name = "Modifier")]
	public Jeton JetonModificateur
		{
		get { return mJetonModificateur; }
		set { mJetonModificateur = value; }
		}

	[DataMember(Name = "IsUsed")]
	public bool IsUtilised
		{
		get { return mIsUtilised; }
		set { mIsUtilised = value; }
		}

	[DataMember(Name = "Item")]
	public GroupePersistantBinaire Item
		{
		get { return mItem; }
		set { mItem = value; }
		}
	}
