// Stand-in for Microsoft.Office.Interop.Excel: the members the program calls. ApplicationClass cannot
// be created (Office is not registered), so the other types are interfaces with no implementation.
namespace Microsoft.Office.Interop.Excel
{
    public interface Application
    {
        Workbooks Workbooks { get; }

        void Quit();
    }

    public class ApplicationClass : Application
    {
        public ApplicationClass()
        {
            throw OfficeNotRegistered.Error();
        }

        public Workbooks Workbooks => throw OfficeNotRegistered.Error();

        public void Quit()
        {
            throw OfficeNotRegistered.Error();
        }
    }

    public interface Workbooks
    {
        Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
            object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter,
            object Editable, object Notify, object Converter, object AddToMru, object Local, object CorruptLoad);
    }

    public interface Workbook
    {
        Sheets Sheets { get; }

        void Close(object SaveChanges, object Filename, object RouteWorkbook);
    }

    public interface Sheets
    {
        object this[object Index] { get; }
    }

    public interface Worksheet
    {
        PageSetup PageSetup { get; }

        Range UsedRange { get; }

        Range Cells { get; }

        /// <summary>
        /// Indexed as Range[Cell1, Cell2].
        /// </summary>
        Range Range { get; }
    }

    public interface PageSetup
    {
        object Zoom { get; }
    }

    public interface Range
    {
        Range this[object RowIndex, object ColumnIndex] { get; }

        Range Rows { get; }

        Range Columns { get; }

        int Count { get; }

        int Row { get; }

        int Column { get; }

        Range Find(object What, XlFindLookIn LookIn, XlLookAt LookAt, XlSearchOrder SearchOrder,
            XlSearchDirection SearchDirection, bool MatchCase);

        void CopyPicture(XlPictureAppearance Appearance, XlCopyPictureFormat Format);
    }

    public enum XlPictureAppearance
    {
        xlScreen
    }

    public enum XlCopyPictureFormat
    {
        xlBitmap
    }

    public enum XlLookAt
    {
        xlWhole
    }

    public enum XlFindLookIn
    {
        xlValues,
        xlFormulas
    }

    public enum XlSearchOrder
    {
        xlByRows,
        xlByColumns
    }

    public enum XlSearchDirection
    {
        xlPrevious
    }
}
