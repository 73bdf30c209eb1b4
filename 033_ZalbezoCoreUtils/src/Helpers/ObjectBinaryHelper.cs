/*
 * Converts objects to and from byte arrays with BinaryFormatter. A null object gives a null array,
 * and any exception while deserializing gives null instead.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Zalbezo.CoreUtils.Helpers
{
    //<summary>
    //Converts Objects to Byte Arrays and Vice Versa
    //</summary>
    public class ObjectBinaryHelper
    {

        public static byte[] ObjectToByteArray(object obj)
        {
            if (obj == null)
                return null;
            var bf = new BinaryFormatter();
             using var ms = new MemoryStream();
                bf.Serialize(ms, obj);
                return ms.ToArray();
        }

        public static object ByteArrayToObject(byte[] arrBytes)
        {
            var ms = new MemoryStream();
            var bf = new BinaryFormatter();
       
            // The bytes are copied into a new stream, which is rewound to position 0 so
            // Deserialize reads from the start. A null array throws here, before the try.
            ms.Write(arrBytes,0, arrBytes.Length);
            ms.Seek(0, System.IO.SeekOrigin.Begin);
            try
            {
                return bf.Deserialize(ms);
            }
            catch (System.Exception)
            {
                return null;
            }
        }
    }    
}
