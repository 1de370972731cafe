/*
 * Declares an empty class named IPublish with no members or behavior.
 */
namespace Brireria.Core.Program.Publish
{
    public class IPublish
    {
    }
}
