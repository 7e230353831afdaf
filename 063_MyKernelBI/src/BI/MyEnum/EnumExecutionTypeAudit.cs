/*
 * The audited execution origins, numbered from 1, so the value 0 matches none of them.
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumExecutionTypeAudit
    {
        BuilderCreation = 1,
        BuilderUpdate = 2,
        BuilderZoom = 3,
        Messenger = 4,
        Center = 5
    }
}
