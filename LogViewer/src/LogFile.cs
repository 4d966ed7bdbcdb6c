namespace LogViewer
{
    #region Using

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Xml;

    using RALDATIA.Diagnostics;

    #endregion Using

    /// <summary>
    /// Represents a sequence of <see cref="LogItem"/>s.
    /// </summary>
    public class LogFile
    {
        #region Logger

        private static readonly Logger _logger = Logger.GetLogger();

        #endregion Logger

        #region Properties

        #region LogItems

        /// <summary>
        /// Gets the log items.
        /// </summary>
        /// <value>The log items.</value>
        public List<LogItem> LogItems { get; } = new List<LogItem>();

        #endregion LogItems

        #region Position

        /// <summary>
        /// Gets the position of the logfile at the time of last loading.
        /// </summary>
        /// <value>The position.</value>
        public long Position { get; private set; }

        #endregion Position

        #endregion Properties

        #region Methods

        #region Public

        /// <summary>
        /// Creates a file at position zero and loads it, so the whole file is read once.
        /// </summary>
        public static LogFile FromFile(string logFileName)
        {
            LogFile result = new LogFile();
            result.Load(logFileName);
            return result;
        }

        /// <summary>
        /// Loads the specified log file.
        /// 
        /// The log4net output is not a valid xml file.
        /// The output has to be formatted.
        /// It is necessary to check the position in the output file, too.
        /// </summary>
        /// <param name="logFileName">Name of the log file.</param>
        public void Load(string logFileName)
        {
            // Any failure, whether opening or parsing, is logged and swallowed, so the caller gets
            // whatever items were added before the failure.
            try
            {
                // The file is opened with FileShare.ReadWrite so it can be read while the logger
                // still has it open for writing.
                using (FileStream fs = new FileStream(logFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // inform stream about the last loaded position
                    fs.Seek(Position, SeekOrigin.Begin);
                    // use statement to ensure that the stream reader is disposed independently of which outcome occurs
                    using (StreamReader sr = new StreamReader(fs, Encoding.Default))
                    {
                        string text = sr.ReadToEnd();
                        // Only the complete events are parsed. The read position is stored at the end
                        // of the last one, so the next Load parses output appended since then, and an
                        // event cut off mid-write is read again once it is whole.
                        int end = text.LastIndexOf("</log4net:event>", StringComparison.Ordinal);
                        end = end < 0 ? 0 : end + "</log4net:event>".Length;
                        // ReSharper disable once UseStringInterpolation
                        string xml = String.Format("<root>{0}</root>", text.Substring(0, end));
                        Position = fs.Position - sr.CurrentEncoding.GetByteCount(text.Substring(end));

                        // A parse error stops reading at the first bad node, but items already
                        // added stay in LogItems and Position has already moved on.
                        try
                        {
                            // change text to stream
                            // xml
                            // none namespaces have to be defined
                            XmlTextReader xtr = new XmlTextReader(new StringReader(xml)) { Namespaces = false, XmlResolver = null };
                            // The read text is wrapped in a single root element because the
                            // appended output is a sequence of event fragments, not one document.
                            while (xtr.Read())
                            {
                                if (xtr.NodeType == XmlNodeType.Element && xtr.Name == "log4net:event")
                                {
                                    LogItem logItem = new LogItem();

                                    // try to parse date time
                                    if (DateTime.TryParse(xtr.GetAttribute("timestamp"), out DateTime dateTime))
                                    {
                                        logItem.DateTime = dateTime;
                                    }
                                    logItem.Thread = xtr.GetAttribute("thread");
                                    logItem.Logger = xtr.GetAttribute("logger");
                                    logItem.Level = xtr.GetAttribute("level");

                                    // The inner loop stops at the closing event tag, which has the
                                    // same name as the opening one; without the break the next
                                    // event's fields would be merged into this item.
                                    while (xtr.Read())
                                    {
                                        if (xtr.Name == "log4net:event")
                                        {
                                            break;
                                        }

                                        switch (xtr.Name)
                                        {
                                            case "log4net:message":
                                                logItem.Message = xtr.ReadString();
                                                break;
                                            case "log4net:exception":
                                                logItem.Exception = xtr.ReadString();
                                                break;
                                            case "log4net:properties":
                                                // Properties are read until their closing tag; data
                                                // elements with other names are ignored.
                                                while (xtr.Read())
                                                {
                                                    if (xtr.Name == "log4net:properties")
                                                    {
                                                        break;
                                                    }

                                                    if (xtr.Name == "log4net:data")
                                                    {
                                                        switch (xtr.GetAttribute("name"))
                                                        {
                                                            case "lineNumber":
                                                                logItem.LineNumber = xtr.GetAttribute("value");
                                                                break;
                                                            case "fileName":
                                                                logItem.FileName = xtr.GetAttribute("value");
                                                                break;
                                                            case "methodName":
                                                                logItem.MethodName = xtr.GetAttribute("value");
                                                                break;
                                                            case "className":
                                                                logItem.ClassName = xtr.GetAttribute("value");
                                                                break;
                                                        }
                                                    }
                                                }
                                                break;
                                        }
                                    }

                                    // Items are appended, never replaced, so repeated Load calls
                                    // build up the list across appends.
                                    LogItems.Add(logItem);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            _logger.Error(e);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }

        #endregion Public

        #endregion Methods
    }
}
