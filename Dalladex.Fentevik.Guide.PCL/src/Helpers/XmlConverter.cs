/*
 * Converts objects to and from XML strings with XmlSerializer keyed on the static type T.
 * CreateXml writes into a StringWriter and lets errors reach the caller. ParseXml reads through a
 * reader that rejects DTDs, and returns a new T on empty input or any error.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;

namespace Dalladex.Fentevik.Guide.PCL.Helpers
{
    public static class XmlConverter
    {
        /// <summary>
        ///     Convert an Object to XML string
        /// </summary>
        public static string CreateXml<T>(T objectToSerialize)
        {
            // The serializer is built for typeof(T), not the runtime type, so a derived instance
            // passed as its base type fails unless the serializer knows it.
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));

            using (StringWriter textWriter = new StringWriter())
            {
                xmlSerializer.Serialize(textWriter, objectToSerialize);
                return textWriter.ToString();
            }
        }

        /// <summary>
        ///     Parse an XMLString into an Object
        /// </summary>
        public static T ParseXml<T>(string xmlString) where T : new()
        {
            try
            {
                // Empty input returns a fresh default instance rather than null, which is why T
                // needs a parameterless constructor.
                if (string.IsNullOrEmpty(xmlString))
                    return new T();

                XmlSerializer serializer = new XmlSerializer(typeof(T));
                // DTDs are prohibited and no resolver is set, so a document containing a DOCTYPE
                // throws and ends in the catch.
                using (StringReader reader = new StringReader(xmlString))
                using (XmlReader xmlReader = new XmlTextReader(reader) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null })
                {
                    // Deserialize fails if the root element does not match what XmlSerializer
                    // expects for T.
                    return (T)serializer.Deserialize(xmlReader);
                }
            }
            catch (Exception x)
            {
                // Malformed XML also yields new T(), so a caller cannot tell a parse failure from
                // empty input.
                x.LogException();
                return new T();
            }
        }
    }
}
