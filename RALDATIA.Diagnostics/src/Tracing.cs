/*
 * Turns objects, byte buffers, hashtables, exceptions and lists of columns into readable text and
 * sends it to System.Diagnostics.Trace. The private recursive TraceString walks any object: null,
 * strings and primitives give one line, sequences are walked item by item, DataSet and DataTable
 * go to TracingData, and other objects list their public value members before recursing into
 * reference members, indenting two spaces per level. The public Trace and Dump methods build the
 * text with a TraceString overload and pass it to Write, so the output goes to whatever Trace
 * listeners are installed at that moment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace RALDATIA.Diagnostics
{
    /// <summary>
    /// Classe utilitaire pour la gestion du TRACE.
    /// </summary>
    public static class Tracing
    {
        #region Propriétés

        /// <summary>
        /// CallingMethodName
        /// </summary>
        internal static string CallingMethodName
        {
            get
            {
                // Frame 2 skips this getter and the method that reads it (StartMethod or
                // EndMethod), so the name is that of their caller; the fallbacks cover a stack too
                // short to have that frame.
                StackFrame stackFrame = new StackTrace(true).GetFrame(2);
                string className = stackFrame?.GetMethod()?.DeclaringType?.Name ?? "ClassName";
                string methodName = stackFrame?.GetMethod()?.Name ?? "MethodName";
                // Example: Worker.Run calling StartMethod gives "Worker::Run".
                return $"{className}::{methodName}";
            }
        }

        #endregion

        #region TraceString

        private static void TraceString(System.Text.StringBuilder sb, object obj, int level = 0, List<object> parents = null)
        {
            // Two spaces per nesting level, so level 2 gives four spaces.
            string blanks = new string(' ', level * 2);

            if (obj == null)
            {
                sb.AppendLine(blanks + "[null]");
            }
            else if (obj is DBNull)
            {
                sb.AppendLine(blanks + "[DBNull]");
            }
            else if (obj is string str)
            {
                if (str.Length == 0)
                {
                    // Empty and whitespace-only strings are bracketed so they stay visible; "  "
                    // is written as "[  ]".
                    sb.AppendLine(blanks + "[string.Empty]");
                }
                else if (str.Trim().Length == 0)
                {
                    sb.AppendLine(blanks + "[" + str + "]");
                }
                else
                {
                    sb.AppendLine(blanks + str);
                }
            }
            else if (obj.GetType().IsPrimitive || obj is decimal)
            {
                // Numbers and other simple values have no members to list, so their text is written.
                sb.AppendLine(blanks + obj);
            }
            else if (obj is IEnumerable enumerable)
            {
                foreach (var item in enumerable)
                {
                    // Nested sequences go one level deeper, while plain items, strings included,
                    // stay at the sequence's own level; the sequence itself writes no header line.
                    if (item is IEnumerable && !(item is string))
                    {
                        TraceString(sb, item, level + 1, parents);
                    }
                    else
                    {
                        TraceString(sb, item, level, parents);
                    }
                }
            }
            else if (obj is System.Data.DataSet ds)
            {
                // DataSet and DataTable are laid out as tables by TracingData instead of member by
                // member.
                sb.Append(TracingData.TraceString(ds));
            }
            else if (obj is System.Data.DataTable dt)
            {
                sb.Append(TracingData.TraceString(dt));
            }
            else
            {
                // An object that is already being traced further up (a back reference, such as a
                // child's parent) is not traced again, so the recursion ends.
                parents = parents ?? new List<object>();
                // Identity is compared, not Equals, so two equal but separate objects are both
                // traced.
                if (parents.Exists(parent => ReferenceEquals(parent, obj)))
                {
                    return;
                }
                parents.Add(obj);

                // Only public instance members; indexed and write-only properties are left out,
                // because GetValue would throw on them.
                MemberInfo[] members = obj.GetType().GetMembers(BindingFlags.Instance | BindingFlags.Public);

                foreach (MemberInfo member in members)
                {
                    FieldInfo fieldInfo = member as FieldInfo;
                    PropertyInfo propertyInfo = member is PropertyInfo property && property.CanRead && property.GetIndexParameters().Length == 0 ? property : null;

                    if (fieldInfo != null || propertyInfo != null)
                    {
                        Type memberType = fieldInfo != null ? fieldInfo.FieldType : propertyInfo.PropertyType;
                        // First pass: value-type and string members become Name=value lines, all
                        // written before any nested object.
                        if (memberType.IsValueType || memberType == typeof(string))
                        {
                            // Sequential Layout
                            sb.Append(member.Name + "=");
                            // An exception thrown by a property getter leaves TraceString, wrapped
                            // in TargetInvocationException.
                            sb.Append(fieldInfo != null ? fieldInfo.GetValue(obj) : propertyInfo.GetValue(obj, null));
                            sb.AppendLine();
                        }
                    }
                }
                foreach (MemberInfo member in members)
                {
                    FieldInfo fieldInfo = member as FieldInfo;
                    PropertyInfo propertyInfo = member is PropertyInfo property && property.CanRead && property.GetIndexParameters().Length == 0 ? property : null;

                    if (fieldInfo != null || propertyInfo != null)
                    {
                        Type memberType = fieldInfo != null ? fieldInfo.FieldType : propertyInfo.PropertyType;
                        if (!memberType.IsValueType && memberType != typeof(string))
                        {
                            object memberValue = fieldInfo != null ? fieldInfo.GetValue(obj) : propertyInfo.GetValue(obj, null);
                            // Members of a sequence type get a "Name..." header and other
                            // reference members "Name{ }"; the value is then traced one level
                            // deeper, and a null value gives "[null]".
                            sb.AppendLine(typeof(IEnumerable).IsAssignableFrom(memberType) ? member.Name + "..." : member.Name + "{ }");
                            TraceString(sb, memberValue, level + 1, parents);
                        }
                    }
                }
                // Removing the object on the way out keeps the list to the current chain of
                // ancestors, so an object reached twice through siblings is traced both times.
                parents.RemoveAt(parents.Count - 1);
            }
        }

        #endregion

        #region Trace

        /// <summary>
        /// Trace
        /// </summary>
        public static void Trace(Hashtable objectTable)
        {
            Write(TraceString(objectTable));
        }
        
        /// <summary>
        /// Trace
        /// </summary>
        public static void Trace(byte[] buffer)
        {
            // The buffer is shown as a hex and ASCII dump of all its bytes.
            Write(TraceString(buffer, align: true));
        }

        /// <summary>
        /// Trace
        /// </summary>
        public static void Trace(object obj)
        {
            Write(TraceString(obj));
        }

        /// <summary>
        /// TraceString
        /// </summary>
        public static string TraceString(object obj)
        {
            var sb = new System.Text.StringBuilder();
            TraceString(sb, obj);
            return sb.ToString();
        }
        
        /// <summary>
        /// TraceString
        /// </summary>
        public static string TraceString(string str, int length)
        {
            // Fits the trimmed text to exactly length characters: longer text is cut and ends in
            // "...", shorter text is padded with spaces. For example, "abcdefgh" with length 6
            // gives "abc...", and "ab" with length 5 gives "ab   ". With a length of 3 or less
            // nothing is cut, so the text can stay longer.
            var s = str.Trim();
            if (s.Length > length && length > 3)
            {
                s = s.Substring(0, length - 3) + "...";
            }
            else
            {
                if (length - s.Length > 0)
                {
                    s += new string(' ', length - s.Length);
                }
            }
            return s;
        }

        /// <summary>
        /// TraceString
        /// </summary>
        public static string TraceString(Hashtable objectTable)
        {
            var sb = new System.Text.StringBuilder();
            // Entries come in the Hashtable's enumeration order, which is not sorted.
            var iTableEnumerator = objectTable.GetEnumerator();
            while (iTableEnumerator.MoveNext())
            {
                // Keys and values are arguments, so braces in them are written as they are.
                sb.AppendLine(string.Format(" - {0}:[{1}]", iTableEnumerator.Key, iTableEnumerator.Value));
            }
            return sb.ToString();
        }

        /// <summary>
        /// TraceString
        /// </summary>
        public static string TraceString(string title, List<string> columnHeaders, List<List<string>> columnValues)
        {
            var sb = new System.Text.StringBuilder(4096);

            sb.AppendLine(title);

            if ((columnHeaders != null) && (columnHeaders.Count > 0))
            {
                // Column widths start at the header lengths, grow to the longest traced value and
                // are then capped at 20.
                int[] columnLength = new int[columnHeaders.Count];
                for (int i = 0; i < columnHeaders.Count; i++)
                {
                    columnLength[i] = columnHeaders[i].Length;
                }
                foreach (List<string> values in columnValues)
                {
                    // A row whose cell count differs from the header count ends the output: only
                    // the title and "Column error" are returned.
                    if (values.Count != columnHeaders.Count)
                    {
                        sb.AppendLine("Column error");
                        return sb.ToString();
                    }
                    for (int i = 0; i < values.Count; i++)
                    {
                        // TraceString(object) ends each value with a line break, so the measured
                        // width includes it; the outer Trim at the output step removes it.
                        columnLength[i] = Math.Max(columnLength[i], TraceString(values[i]).Length);
                    }
                }

                int columnsLength = 0;
                for (int i = 0; i < columnHeaders.Count; i++)
                {
                    columnLength[i] = Math.Min(columnLength[i], 20);
                    // Each column adds one character for its "|" separator, so widths 5 and 20
                    // give rule lines of 27 characters.
                    columnsLength += columnLength[i] + 1;
                }

                sb.AppendLine(new string('-', columnsLength));
                for (int i = 0; i < columnHeaders.Count; i++)
                {
                    sb.Append(TraceString(columnHeaders[i], columnLength[i]) + "|");
                }
                sb.AppendLine();
                sb.AppendLine(new string('=', columnsLength));
                foreach (List<string> values in columnValues)
                {
                    for (int i = 0; i < values.Count; i++)
                    {
                        sb.Append(TraceString(TraceString(values[i]), columnLength[i]) + "|");
                    }
                    sb.AppendLine();
                }
                sb.AppendLine(new string('-', columnsLength));
            }

            return sb.ToString();
        }

        /// <summary>
        /// TraceString canonical functions
        /// </summary>
        public static string TraceString(byte[] buffer, bool align = true)
        {
            if (align)
            {
                // align chooses the 16-bytes-per-line hex and ASCII dump; otherwise the bytes are
                // written as comma-separated hex.
                return TraceString(buffer, buffer.Length);
            }

            int count = buffer.Length;
            // HEXA display
            System.Text.StringBuilder sb = new System.Text.StringBuilder(count * 4);

            for (int i = 0; i < count; i++)
            {
                // Example: bytes 0x0A and 0xFF give "0A,FF" once the trailing comma is removed
                // below.
                sb.Append(buffer[i].ToString("X2") + ",");
            }

            if (sb.Length > 0)
            {
                // Only a non-empty buffer leaves a trailing comma to remove.
                sb.Remove(sb.Length - 1, 1);
            }

            return sb.ToString();
        }

        /// <summary>
        /// TraceString canonical functions
        /// </summary>
        public static string TraceString(byte[] buffer, int count)
        {
            // ASCII display
            int i;
            // count must not exceed buffer.Length, or indexing throws; each output line holds up
            // to 16 bytes.
            System.Text.StringBuilder sb = new System.Text.StringBuilder(count * 4);
            for (i = 0; i < count; i += 16)
            {
                if (i != 0 && i % 16 == 0)
                {
                    sb.Append(Environment.NewLine);
                }
                int j;
                for (j = i; (j < i + 16) && (j < count); j++)
                {
                    // Bytes are separated by a space, except the ninth of each line, which is
                    // preceded by "-" to split the line into two halves of eight.
                    if (j != i && j % 8 == 0)
                    {
                        sb.Append('-');
                    }
                    else
                    {
                        sb.Append(' ');
                    }
                    sb.Append(buffer[j].ToString("X2"));
                }
                // A short last line is padded with three spaces per missing byte, so its ASCII
                // column lines up with full lines.
                for (; j < i + 16; j++)
                {
                    sb.Append("   ");
                }
                // After the padding loop j is i + 16, so one space always separates the hex part
                // from the ASCII part.
                if (j == (i + 16))
                {
                    sb.Append(' ');
                }
                for (j = i; (j < i + 16) && (j < count); j++)
                {
                    // Bytes 32 to 126 are shown as their ASCII character and any other byte as
                    // "."; for example, 0x41 shows "A" and 0x0A shows ".".
                    if ((buffer[j] >= 32) && (buffer[j] < 127))
                    {
                        sb.Append(Convert.ToChar(buffer[j]));
                    }
                    else
                    {
                        sb.Append('.');
                    }
                }
            }

            // Even an empty buffer gives a line break.
            sb.Append(Environment.NewLine);

            return sb.ToString();
        }

        /// <summary>
        /// TraceString
        /// </summary>
        public static string TraceString(Exception ex, bool appendStackTrace = false)
        {
            Exception e = ex;
            var sb = new System.Text.StringBuilder();
            // The messages of the exception and of each inner exception are written one per line,
            // outermost first; only the outer exception's stack trace is appended.
            while (e != null)
            {
                sb.AppendLine(e.Message);
                e = e.InnerException;
            }
            if (appendStackTrace)
            {
                sb.AppendLine(ex.StackTrace);
            }
            return sb.ToString();
        }

        #endregion

        #region Write

        /// <summary>
        /// Write
        /// </summary>
        public static void Write(string message)
        {
            System.Diagnostics.Trace.Write(message);
        }

        /// <summary>
        /// WriteLine
        /// </summary>
        public static void WriteLine(string message)
        {
            System.Diagnostics.Trace.WriteLine(message);
        }

        /// <summary>
        /// Write
        /// </summary>
        public static void Write(string message, params object[] args)
        {
            // string.Format throws FormatException when a placeholder has no matching argument.
            Write(string.Format(message, args));
        }

        /// <summary>
        /// WriteLine
        /// </summary>
        public static void WriteLine(string message, params object[] args)
        {
            WriteLine(string.Format(message, args));
        }

        /// <summary>
        /// Dump
        /// </summary>
        public static void Dump(this object obj)
        {
            // As an extension method it can be called as obj.Dump() on any object.
            Trace(obj);
        }

        #endregion

        #region Start / End

        /// <summary>
        /// StartMethod
        /// </summary>
        public static void StartMethod()
        {
            // CallingMethodName uses a fixed frame depth, so it must be read directly in this
            // method for the name to be this method's caller.
            WriteLine("START: " + CallingMethodName);
        }

        /// <summary>
        /// EndMethod
        /// </summary>
        public static void EndMethod()
        {
            WriteLine("END: " + CallingMethodName);
        }

        #endregion
    }
}
