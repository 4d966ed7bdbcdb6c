/*
 * Writes XML to Trace in readable form. A string is parsed into an XmlDocument and written back
 * indented as UTF-8 text. A node is loaded into a DataSet and written back out with
 * DataSet.WriteXml.
 */
using System.Data;
using System.IO;
using System.Text;
using System.Xml;

namespace RALDATIA.Diagnostics
{
    /// <summary>
    /// Classe utilitaire pour les fonctions sur les trace XML
    /// </summary>
    public static class TracingXml
    {
        #region Trace

        /// <summary>
        /// TraceXml
        /// </summary>
        public static void TraceXml(string content)
        {
            Tracing.WriteLine(TraceXmlString(content));
        }

        /// <summary>
        /// Trace
        /// </summary>
        public static void Trace(XmlNode xmlNode)
        {
            Tracing.Write(TraceString(xmlNode));
        }

        #endregion

        #region TraceString

        /// <summary>
        /// TraceString
        /// </summary>
        public static string TraceString(XmlDocument xmlDoc)
        {
            XmlWriterSettings xmlWriterSettings = new XmlWriterSettings
            {
                NewLineHandling = NewLineHandling.None,
                Indent = true,
                Encoding = Encoding.UTF8
            };
            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream, xmlWriterSettings))
                {
                    // Disposing the writer before reading the stream flushes all output into it.
                    xmlDoc.WriteContentTo(xmlWriter);
                }
                // The bytes are decoded with the same encoding the writer used.
                return xmlWriterSettings.Encoding.GetString(memoryStream.ToArray());
            }
        }

        /// <summary>
        /// TraceString
        /// </summary>
        public static string TraceString(XmlNode xmlNode)
        {
            var ds = new DataSet();
            // Only XML that DataSet.ReadXml can map to tables comes through; the result is the
            // DataSet's own serialization, not the node's text.
            ds.ReadXml(new StringReader(xmlNode.OuterXml));
            var sb = new StringBuilder();
            var w = new StringWriter(sb);
            ds.WriteXml(w);
            w.Close();
            return sb.ToString();
        }

        /// <summary>
        /// TraceXmlString
        /// </summary>
        public static string TraceXmlString(string docString)
        {
            try
            {
                // A null XmlResolver stops the parser from fetching external resources such as a
                // DTD.
                var doc = new XmlDocument { XmlResolver = null };
                doc.LoadXml(docString);
                return TraceString(doc);
            }
            catch (System.Exception ex)
            {
                // Input that cannot be parsed is traced as the parser's error message, so this
                // method does not throw.
                return ex.Message;
            }
        }

        #endregion
    }
}
