/*
 * Runs part of a stack-based evaluator in which values travel as NodeBase objects that are popped,
 * converted and pushed back. It also checks reflected members against security attributes, sorts
 * arrays stably, and holds small helper types and delegate shapes. It then declares
 * byte-transform, hashing and random-source interfaces. It ends with the reporting model's enums,
 * some serialized through DataContract with their own wire names, and interfaces for fields,
 * drives, copying and filters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Cryptography;
#pragma warning disable CS8600, CS8601, CS8604, CS0168

internal sealed partial class SessionHandle
{
	/// <summary>
	/// Acts only when IsSecurityCheckEnabled is true and iul.IsTrusted is false. Walks outward from
	/// the member through its declaring types, and the nearest level holding a recognised attribute
	/// decides. A method carrying the second looked-up name inside a type carrying the first stays
	/// allowed, because the search stops at the method. A critical member throws an access
	/// exception that fits its kind, and any other member returns normally.
	/// </summary>
	private void CheckSecurityCritical(MemberInfo member)
	{
		if (IsSecurityCheckEnabled() && !iul.IsTrusted())
		{
			bool isCritical = false;
			bool isResolved = false;
			MemberInfo current = member;
			// The loop ends when a top-level type gives a null DeclaringType, or as soon as one
			// level settles the question.
			while (current != null && !isResolved)
			{
				// inherit is false, so each level reports only its own attributes. Outer levels
				// are reached through DeclaringType instead.
				object[] customAttributes = current.GetCustomAttributes(inherit: false);
				foreach (object obj in customAttributes)
				{
					Type type = obj.GetType();
					// Only attribute types from the same assembly as SecurityCriticalAttribute
					// count. A same-named type from another assembly is ignored.
					if (type.Assembly == typeof(SecurityCriticalAttribute).Assembly)
					{
						string fullName = type.FullName;
						if (StringResources.GetString(-2049178269).Equals(fullName, StringComparison.Ordinal))
						{
							isCritical = true;
							isResolved = true;
							// break leaves only the foreach; the while loop stops because
							// isResolved is now true.
							break;
						}
						// This name ends the search without marking the member critical, so it
						// overrides any attribute on an enclosing type.
						if (StringResources.GetString(-2049178317).Equals(fullName, StringComparison.Ordinal))
						{
							isResolved = true;
							break;
						}
					}
				}
				current = current.DeclaringType;
			}
			if (!isCritical)
			{
				return;
			}
			// MethodBase covers constructors as well as methods, so both report through the method
			// exception.
			MethodBase methodBase = member as MethodBase;
			if (methodBase != null)
			{
				string methodName = GetMemberDisplayName(methodBase);
				throw CreateMethodAccessException(GetContextName(iul), methodName);
			}
			FieldInfo fieldInfo = member as FieldInfo;
			if (fieldInfo != null)
			{
				// Builds the reported name from the declaring type's full name, a looked-up
				// separator and the field name.
				string text = fieldInfo.DeclaringType.FullName + StringResources.GetString(-2049177913) + fieldInfo.Name;
				throw CreateFieldAccessException(GetContextName(iul), text);
			}
			// A nested Type is also a MemberInfo and lands here. Properties, events and other
			// members fall through to the plain SecurityException.
			Type memberType = member as Type;
			if (memberType != null)
			{
				string typeName = memberType.FullName;
				throw CreateTypeAccessException(GetContextName(iul), typeName);
			}
			throw new SecurityException(StringResources.GetString(-2049177905));
		}
	}

	/// <summary>
	/// Has the EmitDelegate signature. The node must be an IntValue, and the result of GetNumber is
	/// narrowed with an explicit int cast before it is pushed.
	/// </summary>
	private static void PushAsInt32(SessionHandle session, NodeBase node)
	{
		session.Push((int)((IntValue)node).GetNumber());
	}

	/// <summary>
	/// Pops one value and picks a conversion from GetKind: 1 is Int32, 13 is Int64, 8 is double and
	/// 19 is UInt64. It then pushes the result as a new NativeIntNode. With isChecked set, an
	/// out-of-range value throws OverflowException instead of wrapping; any other kind throws
	/// InvalidOperationException.
	/// </summary>
	private void ConvertToNativeInt(bool isChecked)
	{
		NodeBase node = Pop();
		int kind = node.GetKind();
		IntPtr intPtr;
		switch (kind)
		{
		case 1:
		{
			int intValue = ((Int32Value)node).GetInt32();
			// Every int fits in an IntPtr on any platform, so this case needs no overflow
			// handling.
			intPtr = new IntPtr(intValue);
			break;
		}
		case 13:
		{
			long longValue = ((LongValueRecord)node).GetInt64();
			// A pointer size of 4 means a 32-bit process, where the value must be narrowed to int
			// first.
			if (IntPtr.Size == 4)
			{
				// For 4294967297, the unchecked cast keeps the low 32 bits and gives 1, while the
				// checked cast throws.
				intPtr = (isChecked ? new IntPtr(checked((int)longValue)) : new IntPtr((int)longValue));
			}
			else
			{
				// On a 64-bit process a long always fits, so isChecked has no effect here.
				intPtr = new IntPtr(longValue);
			}
			break;
		}
		case 8:
		{
			double num = ((DoubleWrapper)node).GetDouble();
			if (IntPtr.Size == 4)
			{
				// Casting a double truncates toward zero, so 2.9 gives 2 and -2.9 gives -2. A
				// checked cast throws for NaN or for values outside the int range.
				intPtr = (isChecked ? new IntPtr(checked((int)num)) : new IntPtr((int)num));
			}
			else
			{
				intPtr = (isChecked ? new IntPtr(checked((long)num)) : new IntPtr((long)num));
			}
			break;
		}
		case 19:
		{
			ulong unsignedValue = Convert.ToUInt64(((UInt64Value)node).GetRawValue());
			// Converts through long whatever the pointer size. Unchecked, 18446744073709551615
			// becomes -1; checked, anything above long.MaxValue throws. On a 32-bit process the
			// IntPtr(long) constructor itself throws when the value needs more than 32 bits.
			intPtr = (isChecked ? new IntPtr(checked((long)unsignedValue)) : new IntPtr((long)unsignedValue));
			break;
		}
		default:
			throw new InvalidOperationException();
		}
		NativeIntNode val = new NativeIntNode();
		val.SetValue(intPtr);
		Push(val);
	}

	/// <summary>
	/// Also has the EmitDelegate signature, and pushes the node unchanged.
	/// </summary>
	private static void PushNode(SessionHandle session, NodeBase node)
	{
		session.Push(node);
	}

	private static bool GetDefaultFlag()
	{
		return false;
	}

	/// <summary>
	/// Forwards to Invoke, passing null for the last three arguments.
	/// </summary>
	public object InvokeStream(Stream stream, string name, object[] args)
	{
		return Invoke(stream, name, args, null, null, null);
	}

	/// <summary>
	/// Array.Sort alone is unstable, so each item is paired with its starting index, which breaks
	/// ties. Array.Sort(keys, items, comparer) reorders items in place in step with the keys. For
	/// [b1, a, b2] compared by letter, the result is [a, b1, b2]. An empty array is left as it is.
	/// </summary>
	public static void SortStable<T>(T[] items, Comparison<T> comparison)
	{
		KeyValuePair<int, T>[] array = new KeyValuePair<int, T>[items.Length];
		for (int index = 0; index < items.Length; index++)
		{
			array[index] = new KeyValuePair<int, T>(index, items[index]);
		}
		Array.Sort(array, items, new KeyValueComparer<T>(comparison));
	}

	/// <summary>
	/// The popped node must be a MemberAccessor. Its resolved value is wrapped by NodeBase.Create
	/// for the given type and pushed.
	/// </summary>
	private void ConvertTop(Type type)
	{
		MemberAccessor accessor = (MemberAccessor)Pop();
		Push(NodeBase.Create(Resolve(accessor).GetValue(), type));
	}

	/// <summary>
	/// Holds the resources of one invocation. Dispose releases the reader and the cursor but leaves
	/// scope and position alone.
	/// </summary>
	private sealed class InvokeState : IDisposable
	{
		public BufferState scope;

		public TextStreamReader resources;

		public SeekableStream cursor;

		public long position;

		public void Dispose()
		{
			IDisposable disposable = resources;
			if (disposable != null)
			{
				disposable.Dispose();
			}
			if (cursor != null)
			{
				cursor.Dispose();
				// Clearing cursor means a second Dispose call skips it.
				cursor = null;
			}
		}
	}

	private static class MethodInfoCache
	{
		private static readonly Dictionary<MethodBase, MethodInfo> cache = new Dictionary<MethodBase, MethodInfo>();
	}

	/// <summary>
	/// Pairs a slot kind byte read from a header with the EmitDelegate that handles it. Both fields
	/// are fixed at construction.
	/// </summary>
	private struct ArgumentSlot
	{
		public readonly byte slotKind;

		public readonly EmitDelegate slotHandler;

		public ArgumentSlot(Header header, EmitDelegate handler)
		{
			slotKind = header.GetSlotKind();
			slotHandler = handler;
		}
	}

	[Serializable]
	private sealed class CompareCache
	{
		/// <summary>
		/// One shared instance, alongside a static comparer for PackedStats that any code can
		/// assign.
		/// </summary>
		public static readonly CompareCache instance = new CompareCache();

		public static Comparison<PackedStats> comparer;
	}

	/// <summary>
	/// Custom delegate shapes. Each ActionN takes N parameters, and Func0 through Func7 take as
	/// many as their number, with the return type last. Func9 and Func10 take eight and nine
	/// parameters. The cache maps a MethodBase to a Type and MethodInfo pair.
	/// </summary>
	private static class DelegateTypes
	{
		private static readonly Dictionary<MethodBase, KeyValuePair<Type, MethodInfo>> cache = new Dictionary<MethodBase, KeyValuePair<Type, MethodInfo>>();

		internal delegate void Action9<in T0, in T1, in T2, in T3, in T4, in T5, in T6, in T7, in T8>(T0 p0, T1 p1, T2 p2, T3 p3, T4 p4, T5 p5, T6 p6, T7 p7, T8 p8);

		internal delegate T8 Func9<in T0, in T1, in T2, in T3, in T4, in T5, in T6, in T7, out T8>(T0 p0, T1 p1, T2 p2, T3 p3, T4 p4, T5 p5, T6 p6, T7 p7);

		internal delegate T3 Func3<in T0, in T1, in T2, out T3>(T0 p0, T1 p1, T2 p2);

		internal delegate T6 Func6<in T0, in T1, in T2, in T3, in T4, in T5, out T6>(T0 p0, T1 p1, T2 p2, T3 p3, T4 p4, T5 p5);

		internal delegate T7 Func7<in T0, in T1, in T2, in T3, in T4, in T5, in T6, out T7>(T0 p0, T1 p1, T2 p2, T3 p3, T4 p4, T5 p5, T6 p6);

		internal delegate void Action7<in T0, in T1, in T2, in T3, in T4, in T5, in T6>(T0 p0, T1 p1, T2 p2, T3 p3, T4 p4, T5 p5, T6 p6);

		internal delegate void Action2<in T0, in T1>(T0 p0, T1 p1);

		internal delegate void Action1<in T0>(T0 p0);

		internal delegate T5 Func5<in T0, in T1, in T2, in T3, in T4, out T5>(T0 p0, T1 p1, T2 p2, T3 p3, T4 p4);

		internal delegate T1 Func1<in T0, out T1>(T0 p0);

		internal delegate T2 Func2<in T0, in T1, out T2>(T0 p0, T1 p1);

		internal delegate void Action8<in T0, in T1, in T2, in T3, in T4, in T5, in T6, in T7>(T0 p0, T1 p1, T2 p2, T3 p3, T4 p4, T5 p5, T6 p6, T7 p7);

		internal delegate T0 Func0<out T0>();

		internal delegate void Action3<in T0, in T1, in T2>(T0 p0, T1 p1, T2 p2);

		internal delegate T9 Func10<in T0, in T1, in T2, in T3, in T4, in T5, in T6, in T7, in T8, out T9>(T0 p0, T1 p1, T2 p2, T3 p3, T4 p4, T5 p5, T6 p6, T7 p7, T8 p8);

		internal delegate void Action6<in T0, in T1, in T2, in T3, in T4, in T5>(T0 p0, T1 p1, T2 p2, T3 p3, T4 p4, T5 p5);

		internal delegate void Action0();

		internal delegate void Action4<in T0, in T1, in T2, in T3>(T0 p0, T1 p1, T2 p2, T3 p3);

		internal delegate T4 Func4<in T0, in T1, in T2, in T3, out T4>(T0 p0, T1 p1, T2 p2, T3 p3);

		internal delegate void Action5<in T0, in T1, in T2, in T3, in T4>(T0 p0, T1 p1, T2 p2, T3 p3, T4 p4);
	}

	/// <summary>
	/// Pairs a token with an optional object. The single-argument constructor leaves the object
	/// null.
	/// </summary>
	private struct ObjectReference
	{
		private readonly uint token;

		private readonly object value;

		public ObjectReference(uint token)
		{
			this.token = token;
			value = null;
		}

		public ObjectReference(uint token, object value)
		{
			this.token = token;
			this.value = value;
		}
	}

	private static partial class RestrictionFlags
	{
		public static readonly bool isRestricted;

		/// <summary>
		/// The static constructor runs once, before first use. Any exception from DetectRestriction
		/// leaves isRestricted false.
		/// </summary>
		static RestrictionFlags()
		{
			try
			{
				isRestricted = DetectRestriction();
			}
			catch
			{
				isRestricted = false;
			}
		}
	}

	private sealed class MemberCacheEntry
	{
		private string name;

		private Type type;
	}

	private struct ScanState
	{
		public bool found;
	}

	private partial struct MethodKey : IEquatable<MethodKey>
	{
		private readonly MethodBase method;

		private readonly bool flag;

		public MethodKey(MethodBase method, bool flag)
		{
			this.method = method;
			this.flag = flag;
		}

		/// <summary>
		/// Combines the method's hash with the flag's hash. Boolean hashes are 1 and 0, so two keys
		/// for the same method differ only in the low bit.
		/// </summary>
		public override int GetHashCode()
		{
			return GetMethod().GetHashCode() ^ GetFlag().GetHashCode();
		}

		public override bool Equals(object obj)
		{
			// A null or an object of another type is never equal.
			if (!(obj is MethodKey))
			{
				return false;
			}
			MethodKey other = (MethodKey)obj;
			return Equals(other);
		}

		public bool Equals(MethodKey other)
		{
			// Keys are equal only when both the method, compared with ==, and the flag match.
			return GetMethod() == other.GetMethod() && GetFlag() == other.GetFlag();
		}
	}

	private sealed class KeyValueComparer<T> : IComparer<KeyValuePair<int, T>>
	{
		private readonly Comparison<T> comparison;

		public KeyValueComparer(Comparison<T> comparison)
		{
			this.comparison = comparison;
		}

		/// <summary>
		/// On a tie the comparison falls back to the original indexes captured by SortStable. With
		/// x at index 2 and y at index 5, it returns 2.CompareTo(5), which is -1.
		/// </summary>
		public int Compare(KeyValuePair<int, T> x, KeyValuePair<int, T> y)
		{
			// A non-zero result from the caller's comparison is returned unchanged. Only a tie
			// reaches the index check.
			int num = comparison(x.Value, y.Value);
			if (num == 0)
			{
				return x.Key.CompareTo(y.Key);
			}
			return num;
		}
	}

	private sealed class Placeholder
	{
	}

	/// <summary>
	/// Takes a target object and an argument array and returns the call's result as object.
	/// </summary>
	private delegate object InvokeDelegate(object target, object[] args);

	/// <summary>
	/// Signature shared by PushAsInt32 and PushNode, which lets ArgumentSlot store either one as
	/// its handler.
	/// </summary>
	private delegate void EmitDelegate(SessionHandle session, NodeBase node);
}

/// <summary>
/// Initialize takes a direction flag and parameters. Output sizing and block processing come either
/// as new arrays or as writes into a caller's array at an offset. The int-returning methods give a
/// count.
/// </summary>
internal interface IDigestTransform
{
	void Initialize(bool forEncryption, Binder parameters);

	int GetOutputSize(int length);

	int GetInputSize(int length);

	byte[] ProcessFinalBlock(byte[] input);

	byte[] ProcessBlockRange(byte[] input, int offset, int length);

	int ProcessBlockInto(byte[] input, byte[] output, int outputOffset);

	int ProcessBlockIntoRange(byte[] input, int offset, int length, byte[] output, int outputOffset);

	byte[] TransformFinal(byte[] input);

	byte[] TransformRange(byte[] input, int offset, int length);

	int ProcessByteCount(byte[] output, int outputOffset);

	int TransformInto(byte[] input, byte[] output, int outputOffset);

	int TransformIntoRange(byte[] input, int offset, int length, byte[] output, int outputOffset);
}

/// <summary>
/// Produces IContext instances that report whether they are active, expose a state object and can
/// be released.
/// </summary>
internal interface IProvider
{
	IContext CreateContext();
}

internal interface IContext
{
	bool IsActive();

	object GetState();

	void Release();
}

/// <summary>
/// Begin sets direction and parameters. WriteBlock then reads from the input offset, writes at the
/// output offset and returns an int.
/// </summary>
internal interface IWriter
{
	void Begin(bool forEncryption, Binder parameters);

	int WriteBlock(byte[] input, int inputOffset, byte[] output, int outputOffset);
}

/// <summary>
/// Resolves values for a field calculator, with a separate lookup for aggregates, and finds the
/// calculator for a field and aggregation.
/// </summary>
internal interface IChampResolver
{
	int GetCount();

	object GetValueFor(MyKernel.BI.Execution.Classe.ChampCalculateur calculateur);

	object GetValueForAggregate(MyKernel.BI.Execution.Classe.ChampCalculateur calculateur);

	MyKernel.BI.Execution.Classe.ChampCalculateur GetChampCalculateur(MyKernel.BI.BI.Classe.Champ champ, MyKernel.BI.BI.MyEnum.EnumAgregation agregation);
}

/// <summary>
/// Maps each table to its SQL alias, read-only to callers.
/// </summary>
internal interface ITableAliasProvider
{
	IReadOnlyDictionary<MyKernel.BI.BI.Classe.Table, string> TablesAliasSQL { get; }
}

/// <summary>
/// Both methods write the hash into a caller's array and return an int. One of them starts at a
/// given offset.
/// </summary>
internal interface IHashProvider
{
	int ComputeHash(byte[] output, int outputOffset);

	int ComputeHashAll(byte[] output);
}

internal interface IResettable
{
	void Reset();
}

/// <summary>
/// volatile makes every read see the latest write, but it doesn't make an increment atomic.
/// </summary>
internal static class VolatileCounters
{
	private static volatile int primary;
	private static volatile int secondary;
}

internal struct Offsets
{
	public int first;

	public int second;
}

/// <summary>
/// FillRandom takes input and output ranges plus a RandomNumberGenerator, and returns an int.
/// </summary>
internal interface IRandomSource
{
	int NextInt();

	int NextSeed();

	int FillRandom(byte[] input, int inputOffset, int length, byte[] output, int outputOffset, RandomNumberGenerator generator);
}

/// <summary>
/// The read returns its byte through out, and the write takes its byte by ref.
/// </summary>
internal interface IByteStream : IDisposable
{
	void TryReadByte(int position, out byte value);

	void TryWriteByte(int position, ref byte value);
}

namespace MyKernel.BI.Attribut
{
	/// <summary>
	/// Kinds of copy: a base type, a list of base types, a list of objects and an object type.
	/// </summary>
	public enum EnumCasDeCopie
	{
		TypeDeBase = 0,
		ListeDeTypeDeBase = 1,
		ListeDObjet = 2,
		TypeDObjet = 3,
		// named by 042's PreferenceData for a flag copied as it stands
		CopieDeReference = 4
	}
}
namespace MyKernel.BI.BI.Classe
{
	public enum EnumAcces
	{
		Fichier = 0,
		Drive = 1,
		WebService = 2
	}
	/// <summary>
	/// The numbers don't follow declaration order. Masque0Decimale is 2, Masque1Decimale is 0x12
	/// (18), Masque2Decimales is 3 and Masque3Decimales is 0x13 (19). Every value is distinct, so a
	/// new member must take a number not already used.
	/// </summary>
	public enum EnumMasqueAffichage
	{
		MasqueStandard = 0,
		MasqueTexte = 1,
		Masque0Decimale = 2,
		Masque1Decimale = 0x12,
		Masque2Decimales = 3,
		Masque3Decimales = 0x13,
		MasqueKiloMonetaireEuro0Decimale = 4,
		/// <summary>
		/// The kilo euro masks take 0x29 to 0x2B (41 to 43), and the kilo dollar masks take 0x3D to
		/// 0x3F (61 to 63).
		/// </summary>
		MasqueKiloMonetaireEuro1Decimale = 0x29,
		MasqueKiloMonetaireEuro2Decimales = 0x2A,
		MasqueKiloMonetaireEuro3Decimales = 0x2B,
		MasqueEuros0Decimale = 0x14,
		MasqueEuros1Decimale = 0x15,
		MasqueEuros2Decimales = 5,
		MasqueEuros3Decimales = 0x16,
		MasqueKiloMonetaireDollar0Decimale = 6,
		MasqueKiloMonetaireDollar1Decimale = 0x3D,
		MasqueKiloMonetaireDollar2Decimales = 0x3E,
		MasqueKiloMonetaireDollar3Decimales = 0x3F,
		MasqueDollars0Decimale = 0x17,
		MasqueDollars1Decimale = 0x18,
		MasqueDollars2Decimales = 7,
		MasqueDollars3Decimales = 0x19,
		MasquePourcentage0Decimale = 8,
		MasquePourcentage1Decimale = 0x1A,
		MasquePourcentage2Decimales = 9,
		MasquePourcentage3Decimales = 0x1B,
		MasqueComptable0Decimale = 10,
		MasqueComptable2Decimales = 11,
		MasqueDateCourte = 12,
		MasqueDateLongue = 13,
		MasqueHeureCourte = 14,
		MasqueHeureLongue = 15,
		MasqueDateHeure = 16,
		MasqueDureeCourte = 28,
		MasqueDureeLongue = 29,
		MasquePersonnalised = 17,
		// legacy masks named by Champ, appended (values clear of the others)
		EntierDollarZalralin = 100,
		EntierEuroZalralin = 101,
		DecimalDollarZalralin = 102,
		DecimalEuroZalralin = 103,
		// yes/no display of a boolean, and of a number (non-zero yes, zero no)
		Oui_Non = 104,
		Oui_Non_Chiffre = 105,
		// date masks that a total's label applies to its group value
		FormateMoisAnnee = 106,
		FormateDateCourt = 107,
		FormateDateMoyen = 108,
		FormateDateLong = 109,
		FormateMoisAnneeCourt = 110,
		GenericCalcul = 111,
		MasquePourcentage = 112,
		MasqueRang = 113,
		Personnalisé = 114
	}
	/// <summary>
	/// DataContract renames the contract. Each EnumMember Value is the wire text, so Vide travels
	/// as Empty. A value-less EnumMember travels under its C# name.
	/// </summary>
	[DataContract(Name = "EnumMessageRessource", Namespace = "TelbeZa.DataContract")]
	public enum EnumMessageRessource
	{
		[EnumMember(Value = "Empty")]
		Vide = 0,
		[EnumMember(Value = "CreateTableTemp")]
		CreationTableTemp = 1,
		[EnumMember(Value = "CreateNewTable")]
		CreationNouvelleTable = 2,
		[EnumMember(Value = "DeleteIndexes")]
		SuppressionIndexes = 3,
		[EnumMember(Value = "InsertData")]
		InsertionDonnee = 4,
		[EnumMember(Value = "DeleteRecordsObsolete")]
		SuppressionEnregistrementsObsolete = 5,
		[EnumMember(Value = "DeleteOldTable")]
		SuppressionAncienneTable = 6,
		[EnumMember(Value = "UpdatePrimaryKeyTable0")]
		ModificationClePrimaireTable0 = 7,
		[EnumMember(Value = "DeleteOldRecords")]
		SuppressionAncienEnregistrements = 8,
		[EnumMember(Value = "ValidateTransaction")]
		ValidationTransaction = 9,
		[EnumMember(Value = "CreatePrimaryKeyDW")]
		CreationClePrimaireDW = 10,
		[EnumMember(Value = "RenameTableDW")]
		RenommageTableDW = 11,
		[EnumMember(Value = "CreateIndexsDW")]
		CreationIndexsDW = 12,
		[EnumMember(Value = "CreateIndex0")]
		CreationIndex0 = 13,
		[EnumMember(Value = "CreateReport")]
		CreationDuReport = 14,
		[EnumMember(Value = "ClearReportInX")]
		ViderLeReportEnX = 15,
		[EnumMember(Value = "ExecuteFirstNewCondition")]
		ExecutionPremiereNouvelleCondition = 16,
		[EnumMember(Value = "ExecuteNewCondition")]
		ExecutionNouvelleCondition = 17,
		[EnumMember(Value = "ExecuteSecondNewCondition")]
		ExecutionSecondeNouvelleCondition = 18,
		[EnumMember(Value = "GenerateEmptyReport")]
		GenererReportVide = 19,
		[EnumMember(Value = "RequestSentToBDD")]
		RequeteEnvoyeeToBDD = 20,
		[EnumMember(Value = "RetrieveDataSubReport")]
		RecupDonneesSousReports = 21,
		[EnumMember(Value = "RetrieveSourceData")]
		RecuperationDonneesSource = 22,
		[EnumMember(Value = "DeleteActiveReportSpreadsheet")]
		SuppressionReportActifTableur = 23,
		[EnumMember(Value = "WriteReportSpreadsheet")]
		EcritureReportDansTableur = 24,
		[EnumMember(Value = "WriteReportEnded")]
		EcritureReportTerminee = 25,
		[EnumMember(Value = "WriteReportSpreadsheetXY")]
		EcritureReportDansTableurXY = 26,
		[EnumMember(Value = "UploadMasterReport")]
		ChargementReportMaitre = 27,
		// the report builder's progress messages (ConverterCreationTableauHelper), numbered as EnumMessageRessourceProto
		[EnumMember] LibelleIhm = 28,
		[EnumMember] DebutChargementCorrect = 29,
		[EnumMember] FinChargementCorrect = 30,
		[EnumMember] DebutChargementCorrectAvecWarning = 31,
		[EnumMember] FinChargementCorrectAvecWarning = 32,
		[EnumMember] PresenceWarning = 33,
		[EnumMember] Pagination = 34,
		[EnumMember] LibellePage = 35,
		[EnumMember] DebutDeSousEtapeCreationAvecParametre = 36,
		[EnumMember] DebutDeSousEtapeCreer = 37,
		[EnumMember] FinDeSousEtapeCreer = 38,
		[EnumMember] DebutJetonCreationDebut = 39,
		[EnumMember] DebutJetonCreationFin = 40,
		[EnumMember] DebutJetonValeurFichierTableur = 41,
		[EnumMember] LibelleTableau = 42,
		[EnumMember] DebutCreationBdd = 43,
		[EnumMember] DebutJetonCache = 44,
		[EnumMember] DebutJetonCacheVide = 45,
		[EnumMember] Pivot = 46,
		[EnumMember] SousEtape = 47,
		[EnumMember] JetonCreationInHouse = 48,
		[EnumMember] DebutChargementIncorrect = 49,
		[EnumMember] FinChargementIncorrect = 50,
		[EnumMember] FinCreationBdd = 51,
		[EnumMember] FinJetonCache = 52,
		[EnumMember] FinJetonCreation = 53,
		[EnumMember] LibelleColonne = 54,
		[EnumMember] LibelleLigne = 55,
		/// <summary>
		/// With no EnumMember, GenerationZoom is outside the data contract, so
		/// DataContractSerializer can't write it.
		/// </summary>
		GenerationZoom = 56
	}
	/// <summary>
	/// Serialized under the contract name LogResult.
	/// </summary>
	[DataContract(Name = "LogResult", Namespace = "TelbeZa.DataContract")]
	public enum EnumResultatLog
	{
		[EnumMember(Value = "OK")]
		OK = 0,
		[EnumMember(Value = "Error")]
		Error = 1,
		[EnumMember(Value = "Problem")]
		Problem = 2
	}
	public enum EnumStructure
	{
		Excel = 0,
		Texte = 1,
		XmlJson = 2,
		Cube = 3,
		Fichier = 4,
		Requete = 5,
		Table = 6,
		WebService = 7,
		ZipProjet = 8,
		Saisie = 9
	}
	/// <summary>
	/// Tout (7) is the bitwise OR of ETL, Expedition and Commande (1|2|4), and there is no Flags
	/// attribute. Expedition travels as Distribution and Commande as Command.
	/// </summary>
	[DataContract(Name = "LogType", Namespace = "TelbeZa.DataContract")]
	public enum EnumTypeLog
	{
		[EnumMember(Value = "ETL")]
		ETL = 1,
		[EnumMember(Value = "Distribution")]
		Expedition = 2,
		[EnumMember(Value = "Command")]
		Commande = 4,
		[EnumMember(Value = "All")]
		Tout = 7,
		/// <summary>
		/// Log has no EnumMember, so it is outside the data contract.
		/// </summary>
		Log = 8,
		[EnumMember(Value = "Database")]
		BDD = 9
	}
	public enum EnumTypeToken
	{
		OAuth = 0,
		Graph = 1,
		CData = 2,
		GoogleAdminDrive = 3
	}
	public interface IHeritable
	{
		Heritage Heritage { get; }
	}
	public interface IInfoExtension
	{
		InfoExtension InfoExtension { get; }
	}
	public interface INomComplet
	{
		string NomComplet { get; }
	}
	/// <summary>
	/// A named, inheritable query that exposes its tables read-only, can test whether it contains a
	/// table, and lists its fields.
	/// </summary>
	public interface IRequete : MyKernel.BI.BI.Interface.INom, IHeritable
	{
		IReadOnlyCollection<Table> ReadOnlyTables { get; }

		bool ContainsTable(Table table);

		IEnumerable<ChampBase> Champs { get; }
	}
}
namespace MyKernel.BI.BI.Interface
{
	/// <summary>
	/// Adds a setter to the read-only activation flag.
	/// </summary>
	public interface IActivable : IReadOnlyActivable
	{
		bool IsActif { get; set; }
	}
	public interface ICalculBI
	{
		MyKernel.BI.BI.MyEnum.EnumCalcul Calcul { get; }
	}
	public interface IChampFormule : IFormuleBI, ICalculBI, IFormuleOnlyBI, GalroVik.FW.Interface.IIdentifiable, IReadOnlyChampType
	{
		MyKernel.BI.BI.Classe.TexteFormule TexteFormule { get; }

		string DernierFormuleCreer { get; set; }
	}
	public partial interface IChampOwner : GalroVik.FW.Interface.IIdentifiable
	{
		/// <summary>
		/// Every generic lookup is limited to reference types that implement IChampBase.
		/// </summary>
		System.Collections.Generic.IEnumerable<T> EnumererChampSource<T>(string table) where T : class, IChampBase;

		T GetChampByIdentifiant<T>(string id) where T : class, IChampBase;

		T GetChampDestByIdentifiant<T>(string id) where T : class, IChampBase;

		System.Collections.Generic.IEnumerable<T> EnumererChampDest<T>() where T : class, IChampBase;

		bool IsUtiliseDoubleCrochet { get; }

		string GetConnexionName();

		bool IsAjouterDoubleCrochet(IChampBase champ);

		bool IsSourceMultiRequete { get; }

		bool IsChampsRequetesDifferentes(IEnumerable<MyKernel.BI.BI.Classe.Champ> champs);

		bool IsAutoriserCalculSQL(MyKernel.BI.Moteur.MyEnum.EnumTypeExecution execution);

		string GetModelName();

		string GetModelFullName();

		DateTime? GetETLDate();

		DateTime? GetETLDateOK();

		bool IsModeleCharged();
	}
	public interface IChampQualite
	{
		bool QualiteIsDansPlage { get; }

		string QualitePlageModeleId { get; }

		MyKernel.BI.BI.MyEnum.EnumQualiteSourcePlage QualiteSourcePlage { get; }
	}
	/// <summary>
	/// A field as SQL sees it: its owner, SQL name, size, key and index settings, and the source
	/// name for a given execution type.
	/// </summary>
	public interface IChampSQL : INom, IChampFormule, IFormuleBI, ICalculBI, IFormuleOnlyBI, GalroVik.FW.Interface.IIdentifiable, IReadOnlyChampType
	{
		IChampOwner Owner { get; }

		string NomSQL { get; }

		string GetNomSourceSQL(MyKernel.BI.Moteur.MyEnum.EnumTypeExecution executionType);

		int Taille { get; }

		bool IsTypePersonnalised { get; }

		string TypePersonnalised { get; }

		bool IsClePrimaire { get; }

		bool IsIndex { get; }

		string NomIndex { get; }

		bool IsDataBaseName { get; }

		MyKernel.BI.BI.MyEnum.EnumChamp TypeAvecAgregation { get; }

		bool IsBlob { get; }

		IReadOnlyList<string> ReadOnlyBaseDeDonnesSansMoi { get; }
	}
	public interface IChargerHeritable : MyPersistance.FW.Persistance.Interface.IEnregistrable
	{
		void InitialiserHeritable();
	}
	public interface ICollaboratif
	{
		MyKernel.BI.BI.Classe.ConteneurCollaboratif Collaboratif { get; }
	}
	public interface IConnexionType
	{
		MyDatabase.Interface.MyEnum.EnumConnexion ConnexionType { get; }
	}
	/// <summary>
	/// Copy takes the element to copy from plus CopyArgs, and CreerInstance gives a new instance of
	/// the implementing type.
	/// </summary>
	public interface ICopyable
	{
		void Copy(ICopyable elementACopier, CopyArgs copyArgs);

		ICopyable CreerInstance();
	}
	public interface IDescriptionTraduisible
	{
		string Description { get; set; }

		string DescriptionAvantTraduction { get; set; }
	}
	public interface IDriveOwner
	{
		string IdentifiantDrive { get; set; }
	}
	/// <summary>
	/// Every async operation returns its result inside a RetourAvecErreur type. The file stream
	/// comes as a disposable wrapper, so the caller must dispose it.
	/// </summary>
	public interface IDriveReadOnlyHelper
	{
		System.Threading.Tasks.Task<MyException.FW.Classe.RetourAvecErreur<MyKernel.BI.BI.Classe.TokenBase>> AuthentifierAsync(MyKernel.BI.BI.Classe.TokenBase token, bool isAuthImplicite, MyKernel.BI.BI.Classe.Drive drive, bool isRootOneDriveUser, MyKernel.BI.BI.Classe.ConfigurationServeur configuration);

		System.Threading.Tasks.Task<MyException.FW.Classe.RetourAvecErreurDisposable<GalroVik.FW.Struct.MyDisposable<System.IO.Stream>>> StreamFichierAsync(MyKernel.BI.BI.Classe.MyPath pathFichier);

		System.Threading.Tasks.Task<MyException.FW.Classe.RetourAvecErreur<bool>> IsFichierExisteAsync(MyKernel.BI.BI.Classe.MyPath pathFichier);

		System.Threading.Tasks.Task<MyException.FW.Classe.RetourAvecErreur<System.Collections.Generic.IEnumerable<MyKernel.BI.BI.Classe.FichierExplorateur>>> ScannerAsync(MyKernel.BI.BI.Classe.MyPath path, System.Threading.CancellationToken cancellationToken);

		string GetPathRoot();

		System.Threading.Tasks.Task DeconnecterAsync();
	}
	/// <summary>
	/// Extends read-only drive access with delete, move, upload, share-link and path-creation
	/// operations.
	/// </summary>
	public interface IDriveReadWriteHelper : IDriveReadOnlyHelper
	{
		System.Threading.Tasks.Task<MyException.FW.Interface.IRetourAvecErreur> SupprimerItemAsync(MyKernel.BI.BI.Classe.MyPath path);

		System.Threading.Tasks.Task<MyException.FW.Interface.IRetourAvecErreur> DeplacerFichierAsync(MyKernel.BI.BI.Classe.MyPath ancienPath, MyKernel.BI.BI.Classe.MyPath nouveauPath);

		System.Threading.Tasks.Task<MyException.FW.Classe.RetourAvecErreur> UploadAsync(MyKernel.BI.BI.Classe.MyPath pathFrom, MyKernel.BI.BI.Classe.MyPath pathTo);

		System.Threading.Tasks.Task<MyException.FW.Classe.RetourAvecErreur<string>> GetLienAsync(MyKernel.BI.BI.Classe.MyPath pathFichierAPartager, string emailAdressDestinataire);

		System.Threading.Tasks.Task<MyException.FW.Classe.RetourAvecErreur<MyKernel.BI.BI.Classe.MyPath>> CreerCheminAsync(MyKernel.BI.BI.Classe.MyPath pathImaginaire);
	}
	public interface IElementObsolete
	{
		string Nom { get; }

		MyKernel.BI.BI.Classe.Obsolescence Obsolescence { get; }

		string Description { get; }

		bool IsVisible { get; }
	}
	public interface IEmail
	{
		string Objet { get; set; }

		string Corps { get; set; }
	}
	/// <summary>
	/// Holds the inheritance level to save, which can be set through the property or through
	/// SetNiveauAEnregistrer.
	/// </summary>
	public interface IEnregistrerHeritage
	{
		int NiveauHeritageAEnregistrer { get; set; }

		void SetNiveauAEnregistrer(int niveau);
	}
	public interface IFiltreExecution : IFiltreExecutionBase, GalroVik.FW.Interface.IMyComposite<IFiltreExecutionBase, IFiltreGroupeExecution, IReadOnlyList<IFiltreExecutionBase>>, GalroVik.FW.Interface.IMyComposite, IFormuleBI, ICalculBI, IFormuleOnlyBI, GalroVik.FW.Interface.IIdentifiable, GalroVik.FW.Interface.IMyFeuille<IFiltreExecutionBase, IFiltreGroupeExecution, IReadOnlyList<IFiltreExecutionBase>>, GalroVik.FW.Interface.IMyFeuille, IReadOnlyActivable
	{
		MyKernel.BI.BI.MyEnum.EnumAgregation Agregation { get; }

		MyKernel.BI.BI.MyEnum.EnumFiltre FiltreType { get; }

		bool IsActifEtNotAll { get; }

		bool IsAfficher { get; }

		void SetFiltreToujoursAppliqued(bool valeur);

		bool IsToujoursAppliqued { get; }

		bool IsFiltreReport { get; }

		string GetLibelle1();

		string GetEnteteValeur();

		string GetMasque();

		/// <summary>
		/// Turns the text of a filter value into a typed object.
		/// </summary>
		object GetValeurTyped(string valeur);
	}
	public interface IFiltreExecutionBase : GalroVik.FW.Interface.IMyComposite<IFiltreExecutionBase, IFiltreGroupeExecution, IReadOnlyList<IFiltreExecutionBase>>, GalroVik.FW.Interface.IMyComposite
	{
		/// <summary>
		/// Negates the filter when true.
		/// </summary>
		bool IsNot { get; }
	}
}
