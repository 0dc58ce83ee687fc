/*
 * Converts data-contract objects to JSON text and back, always through UTF-8 bytes in a
 * MemoryStream, so both directions agree on the encoding.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Prironor.calnoNo.WindowsPhone.Tools
{
    /// <summary>
    /// Json 序列化工具.数据对象以 [DataContract]/[DataMember] 标注,用 DataContractJsonSerializer.
    /// </summary>
    public class JsonTools
    {
        /// <summary>
        /// 序列化
        /// </summary>
        public static string Serialization<T>(T _obj)
        {
            DataContractJsonSerializer _serializer = new DataContractJsonSerializer(typeof(T));
            using (MemoryStream _ms = new MemoryStream())
            {
                _serializer.WriteObject(_ms, _obj);
                byte[] _bytes = _ms.ToArray();
                return Encoding.UTF8.GetString(_bytes, 0, _bytes.Length);
            }
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        public static T DeSerialize<T>(string _json)
        {
            DataContractJsonSerializer _serializer = new DataContractJsonSerializer(typeof(T));
            // Malformed JSON or JSON that does not fit T throws from ReadObject, and a null string
            // throws in GetBytes; neither is caught here, so callers must handle them.
            using (MemoryStream _ms = new MemoryStream(Encoding.UTF8.GetBytes(_json)))
            {
                return (T)_serializer.ReadObject(_ms);
            }
        }
    }
}
