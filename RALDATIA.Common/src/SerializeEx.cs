using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace RALDATIA.Common
{
    /// <summary>
    ///     Class that holds the settings for the XML serialization
    /// </summary>
    public class XmlSerialInfo
    {
        public bool Indent { get; }
        public Encoding Encoding { get; }
        public string RootAttribute { get; }
        public bool OmitXmlDeclaration { get; }

        public string DocTypeName { get; set; }
        public string DtdFileName { get; set; }
        public string XslFileName { get; set; }

        public XmlSerialInfo(bool indent, Encoding encoding = null, string rootAttribute = null, bool omitXmlDeclaration = false)
        {
            Indent = indent;
            Encoding = encoding;
            RootAttribute = rootAttribute;
            OmitXmlDeclaration = omitXmlDeclaration;

            DocTypeName = null;
            DtdFileName = null;
            XslFileName = null;
        }
    }

    /// <summary>
    ///     Class that contains static methods in teh RALDATIA.Common library
    /// </summary>
    public static class SerializeEx<T>
    {
        private static readonly ConcurrentDictionary<string, XmlSerializer> _rootSerializers = new ConcurrentDictionary<string, XmlSerializer>();

        /// <summary>
        ///     Serializes the specified object.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="xmlSerialInfo">The xml serial information.</param>
        /// <param name="ns">The XML namespaces.</param>
        /// <returns>The serialized object in string format</returns>
        public static string Serialize(T obj, XmlSerialInfo xmlSerialInfo = null, XmlSerializerNamespaces ns = null)
        {
            var settings = new XmlWriterSettings
            {
                NewLineHandling = NewLineHandling.None,
                Indent = false,
                Encoding = Encoding.Default
            };

            if (xmlSerialInfo != null)
            {
                settings.Indent = xmlSerialInfo.Indent;
                // The encoding of the options, else the default; the declared encoding and the
                // decoding in the return statement match.
                settings.Encoding = xmlSerialInfo.Encoding ?? Encoding.Default;
                settings.OmitXmlDeclaration = xmlSerialInfo.OmitXmlDeclaration;
            }

            using (var memoryStream = new MemoryStream())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream, settings))
                {
                    XmlSerializer xmlSer = GetXmlSerializer(xmlSerialInfo?.RootAttribute);
                    if (xmlSerialInfo?.DocTypeName != null)
                    {
                        xmlWriter.WriteDocType(xmlSerialInfo.DocTypeName, null, xmlSerialInfo.DtdFileName, null);
                    }

                    if (!string.IsNullOrEmpty(xmlSerialInfo?.XslFileName))
                    {
                        // The file name is quoted, and a trailing backslash is doubled so it
                        // cannot escape the closing quote.
                        xmlWriter.WriteProcessingInstruction("xml-stylesheet", @"type=""text/xsl"" href=" + xmlSerialInfo.XslFileName.Surround(c: '"'));
                    }

                    if (ns == null)
                    {
                        // Adding an empty prefix and namespace stops XmlSerializer from writing
                        // the default xsi and xsd namespace declarations.
                        ns = new XmlSerializerNamespaces();
                        ns.Add(string.Empty, string.Empty);
                    }

                    xmlSer.Serialize(xmlWriter, obj, ns);
                }

                // The stream is read only after the writer is disposed, which flushes the buffered
                // output. The byte order mark that the writer puts first for an encoding with a preamble
                // (Mono's default encoding has one) is left out of the string, so Deserialize reads it.
                return settings.Encoding.GetString(memoryStream.ToArray()).TrimStart('\uFEFF');
            }
        }

        /// <summary>
        ///     Deserializes the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="rootAttribute">The root attribute.</param>
        /// <returns>The deserialized object</returns>
        public static T Deserialize(string value, string rootAttribute = null)
        {
            XmlSerializer xmlSer = GetXmlSerializer(rootAttribute);

            using (TextReader txtReader = new StringReader(value))
            {
                var readerSettings = new XmlReaderSettings
                {
                    DtdProcessing = DtdProcessing.Ignore,
                    XmlResolver = null
                };

                using (XmlReader xmlReader = XmlReader.Create(txtReader, readerSettings))
                {
                    return (T) xmlSer.Deserialize(xmlReader);
                }
            }
        }

        /// <summary>Gets the XML serializer.</summary>
        /// <param name="rootAttribute">The root attribute.</param>
        /// <returns>Returns XML serializer</returns>
        private static XmlSerializer GetXmlSerializer(string rootAttribute = null)
        {
            try
            {
                // A serializer with a root attribute is built once per root and kept, because each
                // new one generates and loads its own assembly.
                return string.IsNullOrEmpty(rootAttribute) ? new XmlSerializer(typeof(T)) : _rootSerializers.GetOrAdd(rootAttribute, root => new XmlSerializer(typeof(T), new XmlRootAttribute(root)));
            }
            catch
            {
                // A construction error, such as a type that cannot be serialized, reaches the
                // caller with its cause.
                throw;
            }
        }
    }
}
