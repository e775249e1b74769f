using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace EvteTo.net.RBDAutomation.Utility
{
    public class FileObject
    {
        public static string ObjectToString(object _Object)
        {
            MemoryStream memStream = new MemoryStream();
            BinaryFormatter binaryFormatter
               = new BinaryFormatter();
            binaryFormatter.Serialize(memStream, _Object);
            // The bytes are not text, so they are given as Base64, which keeps every byte.
            return Convert.ToBase64String(memStream.ToArray());

        }


        public static bool ObjectToFile(object _Object, string _FileName)
        {
            try
            {
                var _MemoryStream = new System.IO.MemoryStream();

                BinaryFormatter binaryFormatter
                   = new BinaryFormatter();



                // serialize into byte array
                binaryFormatter.Serialize(_MemoryStream, _Object);
                byte[] _ByteArray = _MemoryStream.ToArray();


                //write the byte array to the file
                using (System.IO.FileStream fileStream = new System.IO.FileStream(_FileName,
                   System.IO.FileMode.Create, System.IO.FileAccess.Write))
                    fileStream.Write(_ByteArray, 0, _ByteArray.Length);



                _MemoryStream.Close();
                _MemoryStream.Dispose();
                _MemoryStream = null;
                _ByteArray = null;

                return true;
            }

            catch (Exception _Exception)
            {
                // Error
                Console.WriteLine("Exception caught in process: {0}", _Exception.ToString());
            }

            // Error
            return false;
        }

        public static object FileToObject(string _FileName)
        {
            try
            {

                // Open file for reading

                byte[] _ByteArray;
                using (System.IO.FileStream _FileStream = new System.IO.FileStream(_FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                using (var _BinaryReader = new System.IO.BinaryReader(_FileStream))
                {
                    // Determine length of file
                    long _TotalBytes = new System.IO.FileInfo(_FileName).Length;




                    //read byte array
                    _ByteArray = _BinaryReader.ReadBytes((int)_TotalBytes);
                }




                MemoryStream memStream = new MemoryStream(_ByteArray);

                BinaryFormatter binaryFormatter
                   = new BinaryFormatter();
                binaryFormatter.Binder = new SavedTypesBinder();
                memStream.Position = 0;

                return binaryFormatter.Deserialize(memStream);
            }

            catch (Exception _Exception)
            {
                // Error
                Console.WriteLine("Exception caught in process: {0}", _Exception.ToString());
            }


            // Error
            return null;
        }

        /// <summary>
        /// Lets a file bring back only what the saved test results and answer templates are made of: the types of
        /// this library's Types namespace and of the deploy server's messages, in generic lists and dictionaries.
        /// Any other type in the file stops the read.
        /// </summary>
        private sealed class SavedTypesBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !Allowed(type))
                    throw new SerializationException("The file holds a type that is not read back: " + typeName);
                return type;
            }

            private static bool Allowed(Type type)
            {
                if (type.IsArray)
                    return Allowed(type.GetElementType());
                if (type.IsGenericType && !Array.TrueForAll(type.GetGenericArguments(), Allowed))
                    return false;
                if (type.IsGenericType && Array.IndexOf(new Type[] { typeof(Dictionary<,>), typeof(List<>), typeof(KeyValuePair<,>) }, type.GetGenericTypeDefinition()) >= 0)
                    return true;
                // The comparer that a Dictionary keeps with it, e.g. GenericEqualityComparer<string>.
                if (type.Assembly == typeof(object).Assembly && type.BaseType != null && type.BaseType.IsGenericType && type.BaseType.GetGenericTypeDefinition() == typeof(EqualityComparer<>))
                    return true;
                return type.IsPrimitive || type == typeof(string) || type.Namespace == "EvteTo.net.RBDAutomation.Types" || type.Namespace == "EvteTo.net.ImageBuilder.Rbd";
            }
        }
    }
}
