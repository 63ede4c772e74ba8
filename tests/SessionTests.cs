/*
 * These tests drive the OisManager singleton through a treatment session against a fresh OIS store
 * made by TestStore.Create. The session runs OpenPatient, then DownLoadPlan, then
 * SetTreatActualValue for each delivered beam, then GenerateFile and ClosePatient; some tests run
 * only part of that chain. All tests share the singleton and the receive/, send/ and TempPlan.xml
 * paths. TestStore.Create resets them by clearing the folders, deleting TempPlan.xml and calling
 * ClearData. The assembly attribute in TestStore runs the tests one at a time, so one test cannot
 * see another's session. The helpers read back what the manager holds or sends: a private data
 * table by reflection, the single record in send/ and the activity XML uploaded into the store.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using Dicom.Data;
using TORVORO.Common;
using TORVORO.OIS;
using TORVORO.OIS.Data;
using Xunit;

namespace TORVORO.OIS.Tests
{
    /// <summary>
    /// The session with the OIS through OisManager.Instance, against the OIS stand-ins.
    /// </summary>
    public class SessionTests
    {
        /// <summary>
        /// Each access returns the same instance, so state set by one call stays for the next until
        /// TestStore.Create clears it.
        /// </summary>
        private static OisManager Ois => OisManager.Instance;

        /// <summary>
        /// Reads the private instance field _DtData by reflection; if the field is renamed,
        /// GetField returns null and GetValue throws. The row is then looked up by beam name and
        /// row type; the test below shows the lookup gives null when no row exists.
        /// </summary>
        private static DataRow Row(string beamName, string type)
        {
            DataTable rows = (DataTable)typeof(OisManager).GetField("_DtData", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Ois);
            return CommonHelper.GetBeamDataRow(beamName, type, rows);
        }

        /// <summary>
        /// Replacements come in old/new pairs applied to the plan dump before it is converted.
        /// Returns the store path so callers can find what ClosePatient uploads.
        /// </summary>
        private static string Open(bool partial = false, params string[] planReplacements)
        {
            string store = TestStore.Create(partial, true, planReplacements);
            Assert.Equal(0, Ois.OpenPatient());
            Ois.DownLoadPlan();
            return store;
        }

        /// <summary>
        /// PlanDuration is fixed at 2, so a cure of 2 is a full delivery: for example, B1 at 2
        /// gives the "100%" asserted later. The angle is always "30".
        /// </summary>
        private static void Deliver(string beamName, double cure, bool saveTempPlan = false)
        {
            Ois.SetTreatActualValue(new TempBeam { BeamNumber = beamName, CureDuration = cure, PlanDuration = 2, Angle = "30" }, saveTempPlan);
        }

        /// <summary>
        /// Single throws unless send/ holds exactly one file. The file must be named by the
        /// dataset's SOP Instance UID.
        /// </summary>
        private static DcmDataset SentRecord()
        {
            string file = Directory.GetFiles(TestStore.SendDir).Single();
            DicomFileFormat format = new DicomFileFormat();
            format.Load(file);
            Assert.Equal(Path.GetFileNameWithoutExtension(file), format.Dataset.GetString(DicomTags.SOPInstanceUID, ""));
            return format.Dataset;
        }

        /// <summary>
        /// Returns the session beam items in sequence order, one dataset per delivered beam.
        /// </summary>
        private static DcmDataset[] SessionBeams(DcmDataset record)
        {
            return record.GetSQ(DicomTags.TreatmentSessionBeamSequence).SequenceItems.Select(i => i.Dataset).ToArray();
        }

        /// <summary>
        /// Deserialises afresh on each call, from what the manager wrote into the store.
        /// </summary>
        private static ScheduledActivityRecord SentActivity(string store)
        {
            return XmlConvert.DeserializeObject<ScheduledActivityRecord>(File.ReadAllText(Path.Combine(store, "ScheduledActivityRecord.xml")));
        }

        [Fact]
        public void WholeSessionUploadsRecordAndReportsStatus()
        {
            string store = TestStore.Create();

            Ois.OISInterFaceWorkFlow();

            // No beam is delivered through SetTreatActualValue in this test. The uploaded status
            // is Cancelled, not the Pt.Treated that ClosePatient sends after deliveries.
            Assert.Equal("Cancelled", SentActivity(store).Plans.Plan.TreatmentStatus);
            Assert.Equal("1.2.3.4.100.1", SentActivity(store).Plans.Plan.PlanInstanceUID);
            string record = Directory.GetFiles(TestStore.SendDir).Single();
            // The record left in send/ was also copied into the store under the same file name.
            Assert.True(File.Exists(Path.Combine(store, Path.GetFileName(record))));
            Assert.False(Ois._IsOpenedPatient);
            Assert.False(File.Exists(TestStore.TempPlanXml));

            // With no schedule in the OIS no patient is opened and nothing is written or sent.
            store = TestStore.Create(withSchedule: false);
            Ois.OISInterFaceWorkFlow();
            Assert.Empty(Directory.GetFiles(TestStore.SendDir));
            Assert.False(File.Exists(Path.Combine(store, "ScheduledActivityRecord.xml")));
        }

        [Fact]
        public void OpenPatientReadsTheSchedule()
        {
            // partial turns every quoted "false" in the schedule into "true"; here that sets
            // _CompletePartialSession, while TrainingMode still reads "false".
            TestStore.Create(partial: true);

            Assert.Equal(0, Ois.OpenPatient());

            Assert.Equal("1.2.3.4.100.1", Ois._PlanInstanceUID);
            Assert.True(Ois._CompletePartialSession);
            Assert.Equal(42u, Ois._ScheduleAct.ScheduledActivitySer);
            Assert.Equal("false", Ois._ScheduleAct.TrainingMode);
            Assert.True(Ois._IsOpenedPatient);
        }

        [Fact]
        public void OpenPatientWithAnEmptyAnswerGivesTwo()
        {
            TestStore.Create(withSchedule: false);

            // 0 means success, as Open asserts; a store without ScheduleList.xml gives 2 and
            // leaves no patient open.
            Assert.Equal(2, Ois.OpenPatient());
            Assert.False(Ois._IsOpenedPatient);
        }

        [Fact]
        public void DownLoadPlanReadsPlanBeamsFractionsAndPhoto()
        {
            Open();

            Assert.Equal("PLAN-A", Ois._PlanName);
            Assert.Equal(10, Ois._TotalFraction);
            Assert.Equal(4, Ois._CurrentFraction);
            Assert.Equal(new[] { "B1", "B2", "S1", "S2" }, Ois._BeamPlans.Select(b => b.BeamName));
            // The isocentre stays one backslash-separated multi-value string; GetIGSParams splits
            // it into X, Y and Z.
            Assert.Equal(@"90\-180\270", Ois._BeamPlans[0].IsocenterPosition);
            // The photo is written to receive/ as a bitmap named by its instance UID.
            Assert.True(File.Exists(Path.Combine(TestStore.ReceiveDir, "1.2.3.4.100.9.bmp")));
            Assert.Equal(new object[] { "Plan", "1.25", "B1", "DYNAMIC", "2", "50" }, Row("B1", "Plan").ItemArray.Take(6));
            // Before any delivery, the Actual row holds zeros and "0%".
            Assert.Equal(new object[] { "Actual", "1.25", "B1", "DYNAMIC", "0", "10", "0%" }, Row("B1", "Actual").ItemArray.Take(7));
            Assert.Equal("0.8", Row("B2", "Tolerance")["Angle"]);
            Assert.Equal("Min", Row("B2", "Unit")["Dosage"]);
            // S1 is in _BeamPlans yet has no Plan row.
            Assert.Null(Row("S1", "Plan"));
        }

        [Fact]
        public void DownLoadPlanFailsWhenThePlanCannotBeRead()
        {
            // The OIS gone after the patient is opened: the downloads give up and nothing is read.
            TestStore.Create();
            Assert.Equal(0, Ois.OpenPatient());
            // Points OIS_STORE at a folder that does not exist while the patient stays open.
            Environment.SetEnvironmentVariable("OIS_STORE", Path.Combine(Path.GetTempPath(), "no-ois-here"));
            Assert.Throws<NullReferenceException>(() => Ois.DownLoadPlan());
            Assert.Empty(Directory.GetFiles(TestStore.ReceiveDir));

            // A non-numeric IS value in the plan makes the download throw FormatException, which
            // comes out through Open.
            Assert.Throws<FormatException>(() => Open(false, "(300a,0078) IS [10]", "(300a,0078) IS [ten]"));
            // An unrecognised CS code in the plan gives ArgumentException.
            Assert.Throws<ArgumentException>(() => Open(false, "CS [HFP]", "CS [SITTING]"));
        }

        [Fact]
        public void GetDicomDataCountsOneFractionPastTheSummary()
        {
            string store = TestStore.Create();
            Assert.Equal(0, Ois.OpenPatient());
            foreach (string name in new[] { "plan", "summary", "photo" })
            {
                // The plan copy is named by the plan instance UID with no extension, while the
                // other two keep their bare names. GetDicomData then reads only these local files.
                File.Copy(Path.Combine(store, name + ".dcm"), Path.Combine(TestStore.ReceiveDir, name == "plan" ? "1.2.3.4.100.1" : name));
            }

            Ois.GetDicomData();

            // By the test's name the summary holds fraction 3, and one more gives 4.
            Assert.Equal(4, Ois._CurrentFraction);
        }

        [Fact]
        public void ToleranceOutsideTheLocalRangeTakesTheDefault()
        {
            // With the value at 3 instead of 0.8, B1's angle tolerance falls back to "0.5"; B2's
            // is 0.8 in the plan-download test.
            Open(false, "(300a,0044) DS [0.8]", "(300a,0044) DS [3]");

            Assert.Equal("0.5", Row("B1", "Tolerance")["Angle"]);
        }

        [Fact]
        public void SetTreatActualValueFillsActualRowAndSavesOneEntryPerBeam()
        {
            Open();

            Deliver("B1", 1.5, true);
            Deliver("B2", 1, true);
            // Delivering B1 again replaces its first entry, so the cure of 2 wins over 1.5.
            Deliver("B1", 2, true);

            // Columns 4 to 6 show the cure 2, the angle 30 and 2 of the planned 2 as "100%".
            Assert.Equal(new object[] { "2", "30", "100%" }, Row("B1", "Actual").ItemArray.Skip(4).Take(3));
            TempPlan saved = XmlConvert.DeserializeObject<TempPlan>(File.ReadAllText(TestStore.TempPlanXml));
            Assert.Equal("1.2.3.4.100.1", saved.PlanInstanceUID);
            Assert.Equal(4, saved.CurrentFraction);
            // One entry per beam, in the order each beam was first delivered.
            Assert.Equal(new[] { "B1", "B2" }, saved.Beams.Select(b => b.BeamNumber));
            Assert.Equal(new[] { 2.0, 1.0 }, saved.Beams.Select(b => b.CureDuration));
        }

        [Fact]
        public void GenerateFileWritesTheDeliveredBeams()
        {
            Open();
            Deliver("B1", 2);

            Ois.GenerateFile();

            DcmDataset record = SentRecord();
            Assert.Equal("1.2.840.10008.5.1.4.1.1.481.4", record.GetString(DicomTags.SOPClassUID, ""));
            // Only the delivered beam B1 appears, not every beam in the plan.
            DcmDataset beam = SessionBeams(record).Single();
            Assert.Equal("B1", beam.GetString(DicomTags.BeamName, ""));
            Assert.Equal("4", beam.GetString(DicomTags.CurrentFractionNumber, ""));
            Assert.Equal("NORMAL", beam.GetString(DicomTags.TreatmentTerminationStatus, ""));
            DcmDataset[] points = beam.GetSQ(DicomTags.ControlPointDeliverySequence).SequenceItems.Select(i => i.Dataset).ToArray();
            // Two control points: the delivered meterset is 0 at the start and the cure duration 2
            // at the end.
            Assert.Equal(new[] { "0", "2" }, points.Select(p => p.GetString(DicomTags.DeliveredMeterset, "")));
            Assert.Equal("30", points[1].GetString(DicomTags.GantryAngle, ""));
            Assert.True(points[1].Contains(DicomTags.TableTopVerticalPosition));
        }

        [Fact]
        public void LaserPointerTablePositionsComeFromIsocentreLessFrameOrigin()
        {
            // Switches the plan from the distance meter to the laser pointer by text replacement
            // in the dump.
            Open(false, "[DISTANCE_METER]", "[LASER_POINTER]");
            Deliver("B1", 1);

            Ois.GenerateFile();

            DcmDataset point = SessionBeams(SentRecord())[0].GetSQ(DicomTags.ControlPointDeliverySequence).SequenceItems[1].Dataset;
            Assert.Equal("-200", point.GetString(DicomTags.TableTopVerticalPosition, ""));
            Assert.Equal("-240", point.GetString(DicomTags.TableTopLongitudinalPosition, ""));
            Assert.Equal("-80", point.GetString(DicomTags.TableTopLateralPosition, ""));
            // Here B1 got 1 of its planned 2, and the status is MACHINE instead of the NORMAL seen
            // after a full delivery.
            Assert.Equal("MACHINE", SessionBeams(SentRecord())[0].GetString(DicomTags.TreatmentTerminationStatus, ""));
        }

        [Fact]
        public void ClosePatientUploadsRecordsStatusAndClearsTheSession()
        {
            string store = TestStore.Create();
            Assert.Equal(0, Ois.OpenPatient());
            Ois.DownLoadPlan();
            Deliver("B1", 2);
            Deliver("B2", 1);
            Ois.GenerateFile();
            // A placeholder file is enough; a successful close deletes it whatever it contains.
            File.WriteAllText(TestStore.TempPlanXml, "<TempPlan />");

            Assert.True(Ois.ClosePatient());

            ScheduledActivityRecord sent = SentActivity(store);
            Assert.Equal("Pt.Treated", sent.Plans.Plan.TreatmentStatus);
            // 42 is the scheduled activity number OpenPatient read from the schedule.
            Assert.Equal(42u, sent.ScheduledActivitySer);
            Assert.True(File.Exists(Path.Combine(store, Path.GetFileName(Directory.GetFiles(TestStore.SendDir).Single()))));
            Assert.False(File.Exists(TestStore.TempPlanXml));
            Assert.False(Ois._IsOpenedPatient);
            // The plan beams are cleared as well as the open flag.
            Assert.Null(Ois._BeamPlans);

            // A file the OIS does not take, wherever it comes in the send folder, leaves the
            // status unsent and the resume file in place.
            store = Open();
            Deliver("B1", 2, true);
            Ois.GenerateFile();
            foreach (string name in new[] { "a.dcm", "b.dcm", "c.dcm" })
            {
                // For each empty file in send/, the store gets a folder of the same name. The file
                // cannot be copied onto that folder, so its upload fails.
                File.WriteAllText(Path.Combine(TestStore.SendDir, name), "");
                Directory.CreateDirectory(Path.Combine(store, name));
            }
            // The close reports failure even though the real record is also in send/.
            Assert.False(Ois.ClosePatient());
            Assert.False(File.Exists(Path.Combine(store, "ScheduledActivityRecord.xml")));
            Assert.True(File.Exists(TestStore.TempPlanXml));
        }

        [Fact]
        public void PartialTreatmentReplaysTheSavedBeamsAndCloses()
        {
            // The plan's first fraction: no summary record in the OIS yet.
            string store = TestStore.Create();
            File.Delete(Path.Combine(store, "summary.dcm"));
            // Builds what SetTreatActualValue saves, by hand, for fraction 1.
            TempPlan saved = new TempPlan { PlanInstanceUID = "1.2.3.4.100.1", CurrentFraction = 1, ScheduledActivitySer = 42, TrainingMode = "false" };
            saved.Beams.Add(new TempBeam { BeamNumber = "B1", CureDuration = 2, PlanDuration = 2, Angle = "50" });
            File.WriteAllText(TestStore.TempPlanXml, XmlConvert.SerializeObject(saved));

            // PartialTreatment replays the saved beams without a prior OpenPatient and closes the
            // session itself.
            Assert.True(Ois.ExistsTempPlanXml());
            Assert.True(Ois.PartialTreatment());

            Assert.Equal("Pt.Treated", SentActivity(store).Plans.Plan.TreatmentStatus);
            DcmDataset beam = SessionBeams(SentRecord()).Single();
            Assert.Equal("B1", beam.GetString(DicomTags.BeamName, ""));
            Assert.Equal("1", beam.GetString(DicomTags.CurrentFractionNumber, ""));
            // The angle comes from the saved beam's 50, not the 30 that Deliver uses.
            Assert.Equal("50", beam.GetSQ(DicomTags.ControlPointDeliverySequence).SequenceItems[1].Dataset.GetString(DicomTags.GantryAngle, ""));
            Assert.False(File.Exists(TestStore.TempPlanXml));
        }

        [Fact]
        public void PartiallyTreatedPlanResumesFromTheLastRecord()
        {
            string store = Open(partial: true);

            // A partial schedule also downloads the earlier record into receive/.
            Assert.True(File.Exists(Path.Combine(TestStore.ReceiveDir, "1.2.3.4.100.30.dcm")));
            // The fraction stays at the one being resumed, 3, instead of moving to 4.
            Assert.Equal(3, Ois._CurrentFraction);
            // B1's Actual row is filled from the earlier record before any delivery.
            Assert.Equal(new object[] { "2", "30", "100%" }, Row("B1", "Actual").ItemArray.Skip(4).Take(3));
            // B1, already finished, drops out of the beams still to deliver.
            Assert.Equal(new[] { "B2", "S1", "S2" }, Ois._BeamPlans.Select(b => b.BeamName));

            Deliver("B2", 1);
            Ois.GenerateFile();

            DcmDataset record = SentRecord();
            // The new record gets its own instance UID but carries B1 from the earlier record
            // along with B2.
            Assert.NotEqual("1.2.3.4.100.30", record.GetString(DicomTags.SOPInstanceUID, ""));
            Assert.Equal(new[] { "B1", "B2" }, SessionBeams(record).Select(b => b.GetString(DicomTags.BeamName, "")));
            // B1, finished in the earlier record, counts neither in the total nor in what is expected.
            Assert.True(Ois.ClosePatient());
            Assert.Equal("Pt.Treated", SentActivity(store).Plans.Plan.TreatmentStatus);
        }

        [Fact]
        public void CheckOISConnectAsksTheDicomPeer()
        {
            TestStore.Create();
            Assert.True(Ois.CheckOISConnect());

            Environment.SetEnvironmentVariable("OIS_STORE", Path.Combine(Path.GetTempPath(), "no-ois-here"));
            // The same call fails once OIS_STORE names a missing folder.
            Assert.False(Ois.CheckOISConnect());
        }

        [Fact]
        public void GetIGSParamsTakesCbctAndKvSetupBeams()
        {
            Open();

            IGSParams igs = Ois.GetIGSParams();

            // The beam types are joined with "|"; with one KV beam, groups A and B below both take
            // its values.
            Assert.Equal("CBCT|KV-KV", igs.TYPE);
            Assert.Equal(new[] { "90", "-180", "270" }, new[] { igs.ImagingX, igs.ImagingY, igs.ImagingZ });
            Assert.Equal(new[] { "PID001", "1.2.3.4.100.1", "1.2.3.4.100.2", "1.2.3.4.100.4" }, new[] { igs.PatientID, igs.PlanID, igs.StudyID, igs.InstanceID });
            Assert.Equal(new[] { "Head", "FF", "100", "10", "20", "5" }, new[] { igs.Site, igs.Scan, igs.kVp, igs.mA, igs.mS, igs.Hz });
            Assert.Equal(new[] { "80", "25", "40", "2" }, new[] { igs.kVp_A, igs.mA_A, igs.mS_A, igs.Hz_A });
            Assert.Equal(new[] { "80", "25", "40", "2" }, new[] { igs.kVp_B, igs.mA_B, igs.mS_B, igs.Hz_B });
        }

        [Fact]
        public void GetIGSParamsWithTwoKvBeamsTakesGroupBFromTheSecond()
        {
            // Renaming the CBCT beam to KV gives the plan two KV beams.
            Open(false, "Type=\"CBCT\"", "Type=\"KV\"");

            IGSParams igs = Ois.GetIGSParams();

            Assert.Equal("KV-KV", igs.TYPE);
            // Group A takes the first KV beam's 100 and group B the second's 80.
            Assert.Equal(new[] { "100", "80" }, new[] { igs.kVp_A, igs.kVp_B });
        }
    }
}
