// Stand-in for Microsoft.Office.Core (office.dll interop): the tri-state flag that the PowerPoint calls take.
namespace Microsoft.Office.Core
{
    public enum MsoTriState
    {
        msoTrue,
        msoFalse
    }
}
