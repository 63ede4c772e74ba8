// Stand-in for the OIS's connector (ProwessConnector), written from its callers in
// TORVORO.OIS (src/OISManager.cs). It answers from a folder standing in for the OIS:
// the folder named by the environment variable OIS_STORE, else ./ois (relative to the
// current directory). See stubs/README.md.
using System;
using System.IO;
using System.Text;

namespace ProwessConnector
{
    public class Interface
    {
        private const string ScheduleFile = "ScheduleList.xml";
        private const string RecordFile = "ScheduledActivityRecord.xml";

        private static string StoreDir()
        {
            string store = Environment.GetEnvironmentVariable("OIS_STORE");
            if (string.IsNullOrEmpty(store))
                store = "ois";
            return Path.GetFullPath(store.Replace('\\', '/'));
        }

        /// <summary>Sets status to 0 when the OIS store folder is there, else to 1.</summary>
        public void Init(ref short status)
        {
            status = (short)(Directory.Exists(StoreDir()) ? 0 : 1);
        }

        /// <summary>
        /// Gives the text of the store's ScheduleList.xml, or "" when there is none.
        /// Status is 0 when the store is there, else 1.
        /// </summary>
        public void OpenPatient(ref short status, ref object response)
        {
            string store = StoreDir();
            if (!Directory.Exists(store))
            {
                status = 1;
                response = "";
                return;
            }
            string schedule = Path.Combine(store, ScheduleFile);
            status = 0;
            response = File.Exists(schedule) ? File.ReadAllText(schedule) : "";
        }

        /// <summary>
        /// Saves the ScheduledActivityRecord XML into the store as ScheduledActivityRecord.xml
        /// (overwritten) and answers "true"; "false" when the store is missing.
        /// </summary>
        public string RecordPatient(ref string record)
        {
            string store = StoreDir();
            if (record == null || !Directory.Exists(store))
                return "false";
            File.WriteAllText(Path.Combine(store, RecordFile), record, new UTF8Encoding(false));
            return "true";
        }
    }
}
