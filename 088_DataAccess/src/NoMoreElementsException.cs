/*
 * Thrown when a cursor is read past its last element; it carries a fixed message.
 */
namespace DataAccess
{

 internal sealed class NoMoreElementsException : System.Exception
 {
	 internal NoMoreElementsException() : base("No more elements.")
	 {
	 }
 }

}
