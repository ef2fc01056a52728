using System.IO;
using System.Xml.Serialization;

namespace Obvotia
{
    //Reads and writes a value, such as the list of recent uploads, as an XML file.
    static class fileList
    {
        public static T Load<T>(string path)
        {
            using (FileStream stream = File.OpenRead(path))
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }

        public static void Save<T>(string path, T value)
        {
            using (FileStream stream = File.Create(path))
                new XmlSerializer(typeof(T)).Serialize(stream, value);
        }
    }
}
