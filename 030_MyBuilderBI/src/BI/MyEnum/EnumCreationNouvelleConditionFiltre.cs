/*
 * Ways a new filter condition can be created, four values.
 */
namespace MyBuilder.BI.BI.MyEnum
{
	public enum EnumCreationNouvelleConditionFiltre
	{
		ListeDeroulante,
		Invite,
		CreationAnnuaireTouteListeLieeV2_Client,
		CreationDossier
	}
}
