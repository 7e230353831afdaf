using MyKernel.RUI.VueModele;
using MyTableur.FW.FW.MyEnum;

namespace MyMessenger.RUI.VueModele;

/// <summary>
/// A file format offered for a diffused file.
/// </summary>
public sealed class NommableFormatVM : NommableValeurTraduisibleVM<EnumFormat>
{
    public NommableFormatVM(EnumFormat format) : base(format)
    {
    }
}
