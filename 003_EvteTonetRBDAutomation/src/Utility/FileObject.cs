using System;
using System.IO;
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
            memStream.Position = 0;

            StreamReader sr = new StreamReader(memStream);
            String object_string = sr.ReadToEnd();
            return object_string;

        }


        public static bool ObjectToFile(object _Object, string _FileName)
        {
            try
            {
                var _FileStream = new System.IO.MemoryStream();

                BinaryFormatter binaryFormatter
                   = new BinaryFormatter();



                // serialize into byte array
                binaryFormatter.Serialize(_FileStream, _Object);
                byte[] _ByteArray = _FileStream.ToArray();


                //write the byte array to the file
                System.IO.FileStream fileStream = new System.IO.FileStream(_FileName,
                   System.IO.FileMode.Create, System.IO.FileAccess.Write);
                fileStream.Write(_ByteArray, 0, _ByteArray.Length);



                fileStream.Close();
                _FileStream.Close();
                _FileStream.Dispose();
                _FileStream = null;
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

                System.IO.FileStream _FileStream = new System.IO.FileStream(_FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                var _BinaryReader = new System.IO.BinaryReader(_FileStream);

                // Determine length of file
                long _TotalBytes = new System.IO.FileInfo(_FileName).Length;




                //read byte array
                var _ByteArray = _BinaryReader.ReadBytes((int)_TotalBytes);
                _FileStream.Close();
                _FileStream.Dispose();
                _FileStream = null;
                _BinaryReader.Close();




                MemoryStream memStream = new MemoryStream(_ByteArray);

                BinaryFormatter binaryFormatter
                   = new BinaryFormatter();
                memStream.Position = 0;

                object obj = (object)binaryFormatter.Deserialize(memStream);
                return obj;
            }

            catch (Exception _Exception)
            {
                // Error
                Console.WriteLine("Exception caught in process: {0}", _Exception.ToString());
            }


            // Error
            return null;
        }

    }
}
