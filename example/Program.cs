/*
 * Runs one scripted session against the OIS through the shared OisManager instance and reports
 * each step on the console. It checks the connection, opens the patient, downloads the plan and
 * prints its beams, imaging settings and plan-check messages. It then reports every treatment beam
 * as delivered, writes the record and closes the patient. Last, it reads back the sent status and
 * looks for the record in the store directory.
 */
using System;
using System.IO;
using System.Linq;
using TORVORO.Common;
using TORVORO.OIS.Data;

namespace TORVORO.OIS.Example
{
    /// <summary>
    /// Plays the treatment console's part in one session with the OIS: open the scheduled
    /// patient, download and show the plan, report every treatment beam as delivered, write and
    /// send the record, and close the patient. Run from the library's folder with OIS_STORE set.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Runs the session; returns 0 on success, 1 on failure.
        /// </summary>
        public static int Main()
        {
            OisManager ois = OisManager.Instance;
            string sendDir = CommonHelper.GetStartDirectory() + "/send";
            // Without OIS_STORE the store is "./ois", relative to the working directory rather
            // than the start directory used for send.
            string store = Environment.GetEnvironmentVariable("OIS_STORE") ?? "./ois";

            if (!ois.CheckOISConnect())
            {
                Console.WriteLine("The OIS does not answer.");
                return 1;
            }
            if (ois.OpenPatient() != 0)
            {
                Console.WriteLine("No patient is scheduled.");
                return 1;
            }
            ois.DownLoadPlan();

            Console.WriteLine("Plan: " + ois._PlanName + ", fraction " + ois._CurrentFraction + " of " + ois._TotalFraction);
            // The match is exact and case-sensitive. The same list drives both the printout and
            // the delivery reports, so the two cover the same beams.
            var treatmentBeams = ois._BeamPlans.Where(b => b.TreatmentDeliveryType == "TREATMENT").ToList();
            foreach (BeamPlan beam in treatmentBeams)
            {
                Console.WriteLine("Beam " + beam.BeamName + ": time " + beam.Time + " min, angles " + beam.Angle1 + " to " + beam.Angle2
                    + ", tolerance " + beam.toleranceTable.GantryAngleTolerance);
            }

            IGSParams igs = ois.GetIGSParams();
            Console.WriteLine("IGS: " + igs.TYPE + ", kVp " + igs.kVp + ", A " + igs.kVp_A + " kVp, B " + igs.kVp_B + " kVp");

            string warning = string.Empty;
            string fault = string.Empty;
            ois.DicomFileIntegrityCheck(ref warning, ref fault);
            Console.WriteLine("Plan check");
            // Continuation lines are indented under the heading, so "a\nb" prints "a", then "
            // b" on the next line.
            Console.WriteLine("  warnings: " + (string.IsNullOrWhiteSpace(warning) ? "none" : warning.Trim().Replace("\n", "\n    ")));
            Console.WriteLine("  faults: " + (string.IsNullOrWhiteSpace(fault) ? "none" : fault.Trim().Replace("\n", "\n    ")));

            // Every treatment beam is reported as delivered in full.
            foreach (BeamPlan beam in treatmentBeams)
            {
                // Cure and plan duration are both beam.Time and the angle is the end angle Angle2,
                // so each beam reads as finished.
                ois.SetTreatActualValue(new TempBeam
                {
                    BeamNumber = beam.BeamName,
                    CureDuration = beam.Time,
                    PlanDuration = beam.Time,
                    Angle = beam.Angle2.ToString()
                }, true);
            }
            ois.GenerateFile();
            // If send is empty, recordName is "". Path.Combine(store, "") is then the store folder
            // itself, which File.Exists reports as false, so the run returns 1.
            string recordName = Path.GetFileName(Directory.GetFiles(sendDir).FirstOrDefault() ?? string.Empty);
            Console.WriteLine("Record written: send/" + recordName);

            if (!ois.ClosePatient())
            {
                Console.WriteLine("ClosePatient failed.");
                return 1;
            }

            string sentXml = Path.Combine(store, "ScheduledActivityRecord.xml");
            // A missing or malformed file throws here instead of returning 1.
            ScheduledActivityRecord sent = XmlConvert.DeserializeObject<ScheduledActivityRecord>(File.ReadAllText(sentXml));
            Console.WriteLine("Status sent: " + sent.Plans.Plan.TreatmentStatus);
            string stored = Path.Combine(store, recordName);
            Console.WriteLine("Record in the OIS store: " + stored + (File.Exists(stored) ? "" : " (missing)"));
            return File.Exists(stored) ? 0 : 1;
        }
    }
}
