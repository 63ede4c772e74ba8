/*
 * Holds two static helpers: a search of a beam DataTable for a row by beam name and type, and the
 * process start directory, which is looked up once and then kept in a static field for later
 * calls.
 */
using TORVORO.Helper;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Data;

namespace TORVORO.OIS
{
    public class CommonHelper
    {
        private static string _startdir;

        /// <summary>
        /// Scans rows in table order and returns the first whose "BeamName" and "Type" text both
        /// match exactly (case-sensitive), or null when none does or the table has no rows.
        /// </summary>
        public static DataRow GetBeamDataRow(string beamName, string type, DataTable dtData)
        {
            foreach (DataRow dr in dtData.Rows)
            {
                if (dr["BeamName"].ToString() == beamName)
                {
                    if (dr["Type"].ToString() == type)
                    {
                        return dr;
                    }
                }
            }

            return null;
        }

        public static string GetStartDirectory()
        {
            // Null means not yet found, so the lookup runs only on the first call and the cached
            // value is returned afterwards.
            if (_startdir == null)
            {
                _startdir = Process.GetCurrentProcess().StartInfo.WorkingDirectory;

                if (string.IsNullOrEmpty(_startdir))
                {
                    // The library's own folder, from the local path of its CodeBase URI.
                    _startdir = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
                }
            }
            return _startdir;
        }
    }
}
