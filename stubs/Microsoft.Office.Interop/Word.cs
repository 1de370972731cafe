// Stand-in for Microsoft.Office.Interop.Word: the members the program calls. ApplicationClass and
// DocumentClass cannot be created (Office is not registered), so the other types are interfaces.
namespace Microsoft.Office.Interop.Word
{
    public class ApplicationClass
    {
        public ApplicationClass()
        {
            throw OfficeNotRegistered.Error();
        }

        public bool Visible { get; set; }

        public Documents Documents => throw OfficeNotRegistered.Error();

        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            throw OfficeNotRegistered.Error();
        }
    }

    public interface Documents
    {
        Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly,
            ref object AddToRecentFiles, ref object PasswordDocument, ref object PasswordTemplate, ref object Revert,
            ref object WritePasswordDocument, ref object WritePasswordTemplate, ref object Format,
            ref object Encoding, ref object Visible, ref object OpenAndRepair, ref object DocumentDirection,
            ref object NoEncodingDialog, ref object XMLTransform);
    }

    public interface Document
    {
        PageSetup PageSetup { get; }

        Range Content { get; }

        Window ActiveWindow { get; }

        Range Range(ref object Start, ref object End);

        void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    public class DocumentClass : Document
    {
        public DocumentClass()
        {
            throw OfficeNotRegistered.Error();
        }

        public PageSetup PageSetup => throw OfficeNotRegistered.Error();

        public Range Content => throw OfficeNotRegistered.Error();

        public Window ActiveWindow => throw OfficeNotRegistered.Error();

        public Range Range(ref object Start, ref object End)
        {
            throw OfficeNotRegistered.Error();
        }

        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            throw OfficeNotRegistered.Error();
        }
    }

    public interface PageSetup
    {
        float LeftMargin { get; set; }

        float RightMargin { get; set; }

        float TopMargin { get; set; }

        float BottomMargin { get; set; }

        float PageWidth { get; set; }

        float PageHeight { get; set; }
    }

    public interface Range
    {
        int Start { get; set; }

        int End { get; }

        void CopyAsPicture();

        Range GoToNext(WdGoToItem What);

        int Delete(ref object Unit, ref object Count);
    }

    public interface Window
    {
        Selection Selection { get; }
    }

    public interface Selection
    {
        Paragraphs Paragraphs { get; }

        Range GoTo(ref object What, ref object Which, ref object Count, ref object Name);
    }

    public interface Paragraphs
    {
        Paragraph this[int Index] { get; }
    }

    public interface Paragraph
    {
        Range Range { get; }
    }

    public enum WdGoToItem
    {
        wdGoToPage
    }

    public enum WdGoToDirection
    {
        wdGoToFirst
    }
}
