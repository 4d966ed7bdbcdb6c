/*
 * Formats a DataSet or DataTable as fixed-width text tables and sends them to Trace through
 * Tracing.Write. A DataSet is written as its name followed by each of its tables. A table is
 * written as a name line, a dashed rule, a header row, an "=" rule, one line per DataRow and a
 * closing rule.
 */
using System;
using System.Data;

namespace RALDATIA.Diagnostics
{
    /// <summary>
    /// Classe utilitaire pour la création des chaines de trace
    /// </summary>
    public static class TracingData
    {
        #region Trace

        /// <summary>
        /// Trace
        /// </summary>
        public static void Trace(DataSet ds)
        {
            Tracing.Write(TraceString(ds));
        }

        /// <summary>
        /// Trace
        /// </summary>
        public static void Trace(DataTable dt)
        {
            Tracing.Write(TraceString(dt));
        }

        #endregion

        #region TraceString

        /// <summary>
        /// TraceString
        /// </summary>
        public static string TraceString(DataSet ds)
        {
            var sb = new System.Text.StringBuilder(4096);

            if (ds != null)
            {
                // A null DataSet gives an empty string.
                sb.AppendLine("DATASET:" + Tracing.TraceString(ds.DataSetName));
            }

            if (ds != null && ds.Tables.Count > 0)
            {
                foreach (DataTable dt in ds.Tables)
                {
                    sb.Append(TraceString(dt));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// TraceString
        /// </summary>
        public static string TraceString(DataTable dt)
        {
            var sb = new System.Text.StringBuilder(4096);

            if (dt != null)
            {
                sb.AppendLine("TABLE:" + Tracing.TraceString(dt.TableName));
            }

            if (dt != null && dt.Columns.Count > 0)
            {
                // Widths start at the column-name lengths, grow to the longest traced cell and are
                // capped at 20; cells go through Tracing.TraceString(object), so DBNull cells
                // appear as [DBNull].
                int[] columnLength = new int[dt.Columns.Count];
                for (int c = 0; c < dt.Columns.Count; c++)
                {
                    columnLength[c] = dt.Columns[c].ColumnName.Length;
                }
                for (int r = 0; r < dt.Rows.Count; r++)
                {
                    for (int c = 0; c < dt.Columns.Count; c++)
                    {
                        // The measured text includes the line break that TraceString(object)
                        // appends; the Trim in the fitting call removes it before output.
                        columnLength[c] = Math.Max(columnLength[c], Tracing.TraceString(dt.Rows[r][c]).Length);
                    }
                }

                int columnsLength = 0;
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    columnLength[i] = Math.Min(columnLength[i], 20);
                    // One extra character per column for the "|" after it.
                    columnsLength += columnLength[i] + 1;
                }

                sb.AppendLine(new string('-', columnsLength));
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    sb.Append(Tracing.TraceString(dt.Columns[i].ColumnName, columnLength[i]) + "|");
                }
                sb.AppendLine();
                sb.AppendLine(new string('=', columnsLength));
                for (int r = 0; r < dt.Rows.Count; r++)
                {
                    for (int c = 0; c < dt.Columns.Count; c++)
                    {
                        // Each cell is trimmed and fitted to its column width, and a longer value
                        // is cut to end in "..."; for example, a 25-character value in a 20-wide
                        // column keeps 17 characters plus "...".
                        sb.Append(Tracing.TraceString(Tracing.TraceString(dt.Rows[r][c]), columnLength[c]) + "|");
                    }
                    sb.AppendLine();
                }
                sb.AppendLine(new string('-', columnsLength));
            }
            return sb.ToString();
        }

        #endregion
    }
}
