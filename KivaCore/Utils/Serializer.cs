/*
 * Saves objects to binary files, reads them back and makes deep copies, all with BinaryFormatter,
 * so every type in the object graph must be marked Serializable. ReadFromBinFile casts to T and
 * throws if the file holds another type. File.Create overwrites an existing file.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace KivaCore.Utils
{
    /// <summary>
    /// Binary files and deep copies of [Serializable] objects (custom module files, the module catalogue).
    /// </summary>
    public static class Serializer
    {
        public static T ReadFromBinFile<T>(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                return (T)new BinaryFormatter().Deserialize(stream);
            }
        }

        public static void WriteToBinFile<T>(string path, T obj)
        {
            using (FileStream stream = File.Create(path))
            {
                new BinaryFormatter().Serialize(stream, obj);
            }
        }

        public static T DeepClone<T>(T obj)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, obj);
                // Rewinds the stream; without this, Deserialize would start reading at the end of
                // the stream and fail.
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}
