// IImpersonator.cs imports MyException.FW.Extension, which MyException.FW does not hold yet and
// from which it uses nothing: declared here (empty) so the import resolves.
namespace MyException.FW.Extension
{
}
