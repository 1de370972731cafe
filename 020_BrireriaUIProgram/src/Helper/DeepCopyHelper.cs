/*
 * Clones an object by XML-serializing it into a memory stream, rewinding, and deserializing a
 * fresh instance, so only what XmlSerializer can write and read for T survives the copy.
 */
using System.IO;
using System.Reflection.PortableExecutable;
using System.Xml.Serialization;

namespace Brireria.UI.Program.Helper
{
    public static class DeepCopyHelper
    {
        public static T DeepCopy<T>(T obj)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            using(MemoryStream memoryStream = new MemoryStream())
            {
                xmlSerializer.Serialize(memoryStream, obj);
                memoryStream.Position = 0;
                return (T)xmlSerializer.Deserialize(memoryStream);
            }
        }
    }
}
