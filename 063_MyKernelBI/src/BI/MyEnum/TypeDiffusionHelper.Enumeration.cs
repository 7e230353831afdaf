/*
 * Yields every broadcast channel kind in a fixed display order, from CenterBE to Cloud.
 */
namespace MyKernel.BI.BI.MyEnum;

public static partial class TypeDiffusionHelper
{
	/// <summary>
	/// The iterator is lazy and builds a new sequence on each call.
	/// </summary>
	public static IEnumerable<EnumTypeDiffusion> GetEnumTypeDiffusion()
	{
		yield return EnumTypeDiffusion.CenterBE;
		yield return EnumTypeDiffusion.Email;
		yield return EnumTypeDiffusion.ServeurFTP;
		yield return EnumTypeDiffusion.ReseauLocal;
		yield return EnumTypeDiffusion.Center;
		yield return EnumTypeDiffusion.Cloud;
	}
}
