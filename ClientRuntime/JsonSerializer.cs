/*
 * Converts objects to and from JSON text with DataContractJsonSerializer, using a new serializer
 * for the given type on each call.
 */
using System;
using System.Data;
using System.Runtime.Serialization.Json;
using System.IO;
using System.Text;

namespace ClientRuntime
{
    /// <summary>
    /// Serializer Json
    /// </summary>
    public class SerializationTools
	{		
		public static string jsonSerialize(Object obj, Type type)
		{
			var ms = new MemoryStream();
			var s = new DataContractJsonSerializer(type);
			s.WriteObject(ms, obj);
			// Rewinds the stream after writing, so ReadToEnd returns the whole JSON text and not
			// an empty string.
			ms.Position = 0;
			var sr = new StreamReader(ms);
			return sr.ReadToEnd();
		}
	
		public static Object jsonDeserialize(string objectData, Type type)
		{
			var ser = new DataContractJsonSerializer(type);
			Object obj;
			// The text is encoded as UTF-8 bytes before it is parsed.
			using (MemoryStream mem = new MemoryStream(Encoding.UTF8.GetBytes(objectData)))
				{
				obj = ser.ReadObject(mem);
			}
			return obj;
		}
	}

    /// <summary>
    /// Type de communication
    /// </summary>
    public enum EspfCommunicationPocessType { TCP, PIPE, UNKNOWN }
}
