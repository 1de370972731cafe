// Stand-in for Microsoft.Office.Interop.PowerPoint: the members the program calls. Application cannot
// be created (Office is not registered), so the other types are interfaces.
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public class Application
    {
        public Application()
        {
            throw OfficeNotRegistered.Error();
        }

        public Presentations Presentations => throw OfficeNotRegistered.Error();

        public void Quit()
        {
            throw OfficeNotRegistered.Error();
        }
    }

    public interface Presentations
    {
        Presentation Open(string FileName, MsoTriState ReadOnly, MsoTriState Untitled, MsoTriState WithWindow);
    }

    public interface Presentation
    {
        Slides Slides { get; }

        void Close();
    }

    public interface Slides
    {
        int Count { get; }

        Slide this[int Index] { get; }
    }

    public interface Slide
    {
        void Export(string FileName, string FilterName, int ScaleWidth, int ScaleHeight);
    }
}
