/*
 * Saves and loads object graphs with BinaryFormatter, either to a file path or to a
 * caller-supplied stream. Every formatter gets CurrentAssemblyDeserializationBinder, which limits
 * the types a stream can name to this assembly.
 */
using System;
using Microsoft.Xna.Framework;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace GrowaloneXNAEdition
{
    public sealed class CurrentAssemblyDeserializationBinder : SerializationBinder
    {
        /// <summary>
        /// Ignores the assembly name in the stream and resolves typeName against the executing
        /// assembly; if no such type exists or it resolves to another assembly, a
        /// SerializationException stops deserialization.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            Type type = Type.GetType(String.Format("{0}, {1}",
                typeName, assembly.FullName));
            if (type == null || type.Assembly != assembly)
            {
                throw new SerializationException(String.Format("Type '{0}' is not part of this assembly.", typeName));
            }
            return type;
        }
    }

    public class DataHandler
    {
        /// <summary>
        /// FileMode.Create overwrites any existing file at path.
        /// </summary>
        public static void SaveMap(object array, string path)
        {
            using (Stream stream = File.Open(path, FileMode.Create))
            {
                BinaryFormatter formatter = new BinaryFormatter() { Binder = new CurrentAssemblyDeserializationBinder() };

                formatter.Serialize(stream, array);
            }
        }

        /// <summary>
        /// FileMode.Open throws if the file does not exist; the caller must cast the result to the
        /// type that was saved.
        /// </summary>
        public static object LoadMap(string path)
        {
            Object arr;
            using (Stream stream = File.Open(path, FileMode.Open))
            {
                BinaryFormatter formatter = new BinaryFormatter() { Binder = new CurrentAssemblyDeserializationBinder() };

                arr = formatter.Deserialize(stream);
            }
            return arr;
        }

        /// <summary>
        /// Takes ownership of stream: the using block disposes it after writing, so the caller
        /// cannot reuse it.
        /// </summary>
        public static void SerializeData(object array, Stream stream)
        {
            using (stream)
            {
                BinaryFormatter formatter = new BinaryFormatter() { Binder = new CurrentAssemblyDeserializationBinder() };

                formatter.Serialize(stream, array);
            }
        }

        /// <summary>
        /// Also disposes the passed stream once the object has been read.
        /// </summary>
        public static object DeserializeData(Stream stream)
        {
            Object arr;
            using (stream)
            {
                BinaryFormatter formatter = new BinaryFormatter() { Binder = new CurrentAssemblyDeserializationBinder() };

                arr = formatter.Deserialize(stream);
            }
            return arr;
        }
    }
}
