/*
 * Declares an internal class whose only member is an empty constructor.
 */
namespace OAuthClient
{
	internal class EmptyMarkerThree
	{
        public EmptyMarkerThree()
		{
		}
	} //class EmptyMarkerThree
}
