/*
 * Implements ICallbackSink with methods that ignore their arguments and do nothing.
 */
using System;
using System.Security.Cryptography.X509Certificates;
namespace DataAccess
{
sealed internal partial class NullCallbackSink:ICallbackSink{
public void DiscardFile(System.String name){}
public void DiscardHash(byte[]data,System.String first,System.String second,System.String third,bool[]flags){}}
}
