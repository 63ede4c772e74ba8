using System;
using System.Diagnostics;
using System.IO;
using TORVORO.OIS;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TORVORO.OIS.Tests
{
    /// <summary>
    /// A fresh OIS store for the stand-ins (OIS_STORE), made from the text dumps under Data/ by
    /// DCMTK's dump2dcm, and a clean receive/, send/ and TempPlan.xml beside the library.
    /// </summary>
    public static class TestStore
    {
        public static readonly string LibraryDir = CommonHelper.GetStartDirectory();
        public static readonly string DataDir = Path.Combine(LibraryDir, "Data");
        public static string ReceiveDir => Path.Combine(LibraryDir, "receive");
        public static string SendDir => Path.Combine(LibraryDir, "send");
        public static string TempPlanXml => AppDomain.CurrentDomain.BaseDirectory + "TempPlan.xml";

        /// <summary>
        /// Makes a store holding the schedule, the plan (with planReplacements applied to its
        /// dump), its summary record, the earlier record and the photo, and resets the session.
        /// </summary>
        public static string Create(bool partial = false, bool withSchedule = true, params string[] planReplacements)
        {
            string store = Path.Combine(Path.GetTempPath(), "ois-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(store);
            Environment.SetEnvironmentVariable("OIS_STORE", store);
            Directory.SetCurrentDirectory(LibraryDir);
            if (withSchedule)
            {
                string schedule = File.ReadAllText(Path.Combine(DataDir, "ScheduleList.xml"));
                File.WriteAllText(Path.Combine(store, "ScheduleList.xml"), partial ? schedule.Replace("\"false\"", "\"true\"") : schedule);
            }
            foreach (string name in new[] { "plan", "summary", "record", "photo" })
            {
                Dicom(name, Path.Combine(store, name + ".dcm"), name == "plan" ? planReplacements : new string[0]);
            }
            foreach (string dir in new[] { ReceiveDir, SendDir })
            {
                Directory.CreateDirectory(dir);
                foreach (string file in Directory.GetFiles(dir)) File.Delete(file);
            }
            File.Delete(TempPlanXml);
            OisManager.Instance.ClearData();
            return store;
        }

        /// <summary>
        /// Writes the DICOM file of Data/dump.dump to path, each replacement pair applied to the
        /// dump's text first.
        /// </summary>
        public static string Dicom(string dump, string path, params string[] replacements)
        {
            string text = File.ReadAllText(Path.Combine(DataDir, dump + ".dump"));
            for (int i = 0; i + 1 < replacements.Length; i += 2)
            {
                text = text.Replace(replacements[i], replacements[i + 1]);
            }
            string dumpFile = path + ".txt";
            File.WriteAllText(dumpFile, text);
            using (Process process = Process.Start(new ProcessStartInfo("dump2dcm", "-q +te \"" + dumpFile + "\" \"" + path + "\"") { UseShellExecute = false }))
            {
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
            File.Delete(dumpFile);
            return path;
        }
    }
}
