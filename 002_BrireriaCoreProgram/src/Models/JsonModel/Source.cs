/*
 * Two identically shaped JSON models, each carrying an integer type and platform code.
 */
namespace Brireria.Core.Program.Models.JsonModel
{
    public class Source
    {
        public int type { set; get; }
        public int platform { set; get; }
    }
    public class CopyOfsource
    {
        public int type { set; get; }
        public int platform { set; get; }
    }
}
