// Stand-in for the Office interop class factories: Office is not registered here, so creating an
// Office application fails as COM does for an unregistered class (REGDB_E_CLASSNOTREG).
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop
{
    internal static class OfficeNotRegistered
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        internal static COMException Error()
        {
            return new COMException("Class not registered: Microsoft Office is not installed", REGDB_E_CLASSNOTREG);
        }
    }
}
