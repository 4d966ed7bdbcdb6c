namespace LogViewer
{
    #region Using

    using System;
    using System.Collections.Generic;

    #endregion Using

    public class LogItem : IComparer<LogItem>
    {
        #region Properties

        /// <summary>
        /// Gets the date time.
        /// </summary>
        /// <value>The date time.</value>
        public DateTime DateTime { get; set; }

        /// <summary>
        /// Gets the domain.
        /// </summary>
        /// <value>The domain.</value>
        public string Domain { get; }

        /// <summary>
        /// Gets the name of the file.
        /// </summary>
        /// <value>The name of the file.</value>
        public string FileName { get; set; }

        /// <summary>
        /// Gets the level.
        /// </summary>
        /// <value>The level.</value>
        public string Level { get; set; }

        /// <summary>
        /// Gets the line number.
        /// </summary>
        /// <value>The line number.</value>
        public string LineNumber { get; set; }

        /// <summary>
        /// Gets the logger.
        /// </summary>
        /// <value>The logger.</value>
        public string Logger { get; set; }

        /// <summary>
        /// Gets the name of the method.
        /// </summary>
        /// <value>The name of the method.</value>
        public string MethodName { get; set; }

        /// <summary>
        /// Gets the name of the class.
        /// </summary>
        /// <value>The name of the class.</value>
        public string ClassName { get; set; }

        /// <summary>
        /// Gets the content.
        /// </summary>
        /// <value>The content.</value>
        public string Content { get; }

        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message { get; set; }

        /// <summary>
        /// Gets the exception.
        /// </summary>
        /// <value>The exception.</value>
        public string Exception { get; set; }

        /// <summary>
        /// Gets the thread.
        /// </summary>
        /// <value>The thread.</value>
        public string Thread { get; set; }

        /// <summary>
        /// Gets the username.
        /// </summary>
        /// <value>The username.</value>
        public string Username { get; }

        /// <summary>
        /// These are the columns searched by the controller; a null Logger or Message here would
        /// throw in the ToLower call there.
        /// </summary>
        public string[] Array => new[] { Level, $"{DateTime.ToShortDateString()} {DateTime.ToLongTimeString()}", Logger, Message };

        #endregion Properties

        #region Constructors

        public LogItem()
        {
        }

        /// <summary>
        /// Domain, Username and Content can only be set here; the XML loader uses the parameterless
        /// constructor, so for loaded items they stay null.
        /// </summary>
        public LogItem(string logger, DateTime dateTime, string level, string thread, string domain, string username, string content)
        {
            Logger = logger;
            DateTime = dateTime;
            Level = level;
            Thread = thread;
            Domain = domain;
            Username = username;
            Content = content;
        }

        #endregion Constructors

        #region Methods

        #region Public

        /// <summary>
        /// Orders items by DateTime only; items with equal timestamps compare as equal.
        /// </summary>
        public int Compare(LogItem x, LogItem y)
        {
            if (x.DateTime < y.DateTime)
            {
                return -1;
            }
            if (x.DateTime > y.DateTime)
            {
                return 1;
            }
            return 0;
        }

        public override string ToString()
        {
            return $"logger=\"{Logger}\" timestamp=\"{DateTime:G}\" level=\"{Level}\" thread=\"{Thread}\" domain=\"{Domain}\" username=\"{Username}\"";
        }

        #endregion Public

        #endregion Methods
    }
}
