/*
 * Drives DicomHelper and the two record helpers over plan and record files that TestStore builds
 * from text templates. Each test changes the template through text replacements to trigger one
 * rule. Warnings and faults come back as newline-separated text that Lines splits for comparison.
 * Delivered progress is supplied as a DataTable from Actual. The record tests read a plan into a
 * DicomDataSetConfig, write a record from that config and the table, then load the one file
 * written to SendDir and check its session beams.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Dicom.Data;
using TORVORO.OIS;
using Xunit;

namespace TORVORO.OIS.Tests
{
    /// <summary>
    /// Plan files through DicomHelper.Instance and the record helpers: checks, plan type, beam
    /// rules, linac plans, extended records and the couch compensation.
    /// </summary>
    public class PlanTests
    {
        /// <summary>
        /// Every test uses the same helper instance.
        /// </summary>
        private static DicomHelper Helper => DicomHelper.Instance;

        /// <summary>
        /// Builds the plan template into check.dcm under a freshly created store. Callers pass the
        /// replacements in pairs of old text and new text, and an empty new text is used to drop an
        /// element.
        /// </summary>
        private static string Plan(params string[] replacements)
        {
            return TestStore.Dicom("plan", Path.Combine(TestStore.Create(), "check.dcm"), replacements);
        }

        private static DcmDataset Load(string path)
        {
            DicomFileFormat format = new DicomFileFormat();
            format.Load(path);
            return format.Dataset;
        }

        /// <summary>
        /// The arguments alternate beam name and percent. The i + 1 &lt; Length test ignores an odd
        /// trailing name. Each row fixes Dosage 1, Angle 220, Interlock 7 and PointIndex 0, which
        /// is why the written records hold a delivered meterset of 1, a gantry angle of 220 and a
        /// termination code of 7.
        /// </summary>
        private static DataTable Actual(params string[] beamPercent)
        {
            DataTable table = new DataTable();
            foreach (string column in new[] { "Type", "BeamName", "Percent", "Dosage", "Angle", "Interlock", "PointIndex" })
            {
                table.Columns.Add(column);
            }
            for (int i = 0; i + 1 < beamPercent.Length; i += 2)
            {
                table.Rows.Add("Actual", beamPercent[i], beamPercent[i + 1], "1", "220", "7", "0");
            }
            return table;
        }

        /// <summary>
        /// Names starting with S become SETUP beams and all others TREATMENT beams. For example,
        /// S1, B1, B2 gives one setup beam and two treatment beams.
        /// </summary>
        private static List<BeamPlan> Beams(params string[] names)
        {
            return names.Select(n => new BeamPlan { BeamName = n, TreatmentDeliveryType = n.StartsWith("S") ? "SETUP" : "TREATMENT" }).ToList();
        }

        /// <summary>
        /// Single throws unless exactly one record file was written to SendDir, so each record test
        /// also checks that only one file is produced.
        /// </summary>
        private static DcmDataset[] SessionBeams()
        {
            DcmDataset record = Load(Directory.GetFiles(TestStore.SendDir).Single());
            return record.GetSQ(DicomTags.TreatmentSessionBeamSequence).SequenceItems.Select(i => i.Dataset).ToArray();
        }

        /// <summary>
        /// Empty entries are dropped, so a trailing newline does not add a blank line to compare.
        /// </summary>
        private static string[] Lines(string text)
        {
            return text.Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
        }

        [Fact]
        public void IntegrityCheckListsMissingDemographicsAsWarnings()
        {
            string warning = "", fault = "";

            // The default plan lacks three demographic elements. Each one is only a warning, yet
            // it still makes the check return false.
            Assert.False(Helper.DicomFileIntegrityCheck(Plan(), ref warning, ref fault));

            Assert.Equal("", fault);
            Assert.Equal(new[] { "The Dicom File Missing PatientsAddress(0010,1040)!", "The Dicom File Missing PatientsTelephoneNumbers(0010,2154)!", "The Dicom File Missing PatientComments(0010,4000)!" }, Lines(warning));

            // With the demographics the plan passes, unless a couch position is out of range.
            string[] demographics = { "(0010,0040) CS [M]", "(0010,0040) CS [M]\n(0010,1040) LO [Street 1]\n(0010,2154) SH [5550100]\n(0010,4000) LT [None]" };
            // The warning is cleared so the last assertion sees only what the two later checks
            // add. The passing check adds nothing.
            warning = "";
            Assert.True(Helper.DicomFileIntegrityCheck(Plan(demographics), ref warning, ref fault));
            // Inserting a table top longitudinal position after the gantry angle of 50 gives
            // exactly one out-of-range warning and a failed check.
            Assert.False(Helper.DicomFileIntegrityCheck(Plan(demographics.Concat(new[] { "(300a,011e) DS [50]", "(300a,011e) DS [50]\n(300a,0129) DS [2000]" }).ToArray()), ref warning, ref fault));
            Assert.Equal("Beam Name: B1; Control Point Index: 1; TableTopLongitudinalPosition: 200.The TableTopLongitudinalPosition shall be in (-0.5~125).", warning.Trim());
        }

        [Fact]
        public void IntegrityCheckListsMissingTagsAsFaults()
        {
            string warning = "", fault = "";

            // Each pair removes one required element. Each removal becomes a fault, listed in the
            // order of the pairs.
            Helper.DicomFileIntegrityCheck(Plan("(300a,0003) LO [PLAN-A]", "", "(300b,1027) PN [Doctor^A]", "", "(300a,01b6) CS [DISTANCE_METER]", "", "(300b,1015) IS [5]", ""), ref warning, ref fault);

            Assert.Equal(new[] { "The Dicom File Missing RTPlanName(300A,0003)!", "The Dicom File Missing PlanDoctor(300B,1027)!", "The Dicom File Missing SetupDeviceType(300A,01B6)!", "The Dicom File Missing IClearance(300B,1015)!" }, Lines(fault));
        }

        [Fact]
        public void BeamValidationWarnsOnApprovalDeliveryTypeEnergyGantryAngleAndCouch()
        {
            string warning = "", fault = "";

            // The pairs unapprove the plan, change the delivery type, raise the energy from 1.25
            // to 10, and replace the gantry angle of 50 with 400 plus a lateral position of -205.
            Helper.DicomFileIntegrityCheck(Plan("[APPROVED]", "[UNAPPROVED]", "[TREATMENT]", "[OPEN_PORTFILM]", "(300a,0114) DS [1.25]", "(300a,0114) DS [10]", "(300a,011e) DS [50]", "(300a,011e) DS [400]\n(300a,012a) DS [-205]"), ref warning, ref fault);

            string deliveryType = "TreatmentDeliveryType: OPEN_PORTFILM.It shall be one of TREATMENT/SETUP.";
            // The delivery type and energy messages appear twice in the expected list. Only the
            // first seven warnings are compared.
            Assert.Equal(new[] { "The plan is not APPROVED.", deliveryType, "NominalBeamEnergy: 10.It shall be 6 at most.", "Beam Name: B1; Cp Index: 1; Gantry Angle: 400.It shall be in (0~360).", "Beam Name: B1; Control Point Index: 1; TableTopLateralPosition: -20.5.The TableTopLateralPosition shall be in (-18~18).", deliveryType, "NominalBeamEnergy: 10.It shall be 6 at most." }, Lines(warning).Take(7));
        }

        [Fact]
        public void BeamValidationTakesItsRangesFromTheConfigFile()
        {
            string ranges = Path.Combine(TestStore.LibraryDir, "Config", "RangeOfTreatmentParameters.xml");
            string warning = "", fault = "";
            // The file is written before the check and deleted in finally, so the changed range
            // applies only to this run.
            File.WriteAllText(ranges, "<TreatmentParamThresholdValue><GantryAngleMax>40</GantryAngleMax></TreatmentParamThresholdValue>");
            try
            {
                Helper.DicomFileIntegrityCheck(Plan(), ref warning, ref fault);
            }
            finally
            {
                File.Delete(ranges);
            }

            // The default plan's gantry angle of 50 exceeds the configured maximum of 40, so its
            // message comes first.
            Assert.Equal("Beam Name: B1; Cp Index: 1; Gantry Angle: 50.It shall be in (0~360).", Lines(warning)[0]);
            // The singleton still reports 40 after the file is deleted, so it keeps the value it
            // read.
            Assert.Equal(40, QARangeOfTreatmentParameters.Instance.QAParamThresholdValue.GantryAngleMax);
        }

        [Fact]
        public void BeamValidationOfConformalBeamsChecksLeavesAndCollisions()
        {
            string warning = "", fault = "";

            // The pairs turn the beam into a conformal MLCX beam with four leaf positions, -10,
            // 10, 5 and -5. The result is both a leaf-count warning and a collision warning.
            Helper.DicomFileIntegrityCheck(Plan("[FocusedCo60]", "[ConformalCo60]", "[ASYMY]", "[MLCX]", @"[-50\50]", @"[-10\10\5\-5]"), ref warning, ref fault);

            Assert.Equal(new[] { "Beam Name: B1; Cp Index: 0; Leaf Count: 4; It shell be 120", "MLC碰撞检测:控制点0中的叶片1(位置：1)和叶片3(位置：-0.5)有碰撞的可能性,请检查病案！" }, Lines(warning).Take(2));
        }

        [Fact]
        public void BeamValidationChecksEachBeamsMetersetOnce()
        {
            string warning = "", fault = "";

            Helper.DicomFileIntegrityCheck(Plan("(300a,0086) DS [2]", "(300a,0086) DS [200]"), ref warning, ref fault);

            // The meterset is raised from 2 to 200, and exactly one Beam Number warning must
            // result.
            Assert.Single(Lines(warning), l => l.StartsWith("Beam Number: "));
        }

        [Fact]
        public void GetPlanTypeTellsGammaPlans()
        {
            string plan = Plan();

            Assert.Equal("Gama", Helper.GetPlanType(plan));
            Assert.Equal("taichib", Helper.GetPlanManufacturersModelName(Load(plan)));
            Assert.True(Helper.HasPatientFameOrigin(Load(plan)));
        }

        [Fact]
        public void GetPlanTypeTellsLinacPlansByModelAndSource()
        {
            Assert.Equal("Linac", Helper.GetPlanType(Plan("[FocusedCo60]", "[ConformalLinac]")));
            Assert.Equal("Linac", Helper.GetPlanType(Plan("[taichiB]", "[taichiA]")));
            // When the model is neither recognised name nor the linac source applies, the plan
            // type is the empty string.
            Assert.Equal("", Helper.GetPlanType(Plan("[taichiB]", "[other]")));
            // Removing the frame origin element makes HasPatientFameOrigin false.
            Assert.False(Helper.HasPatientFameOrigin(Load(Plan(@"(300b,1080) DS [10\20\30]", ""))));
        }

        [Fact]
        public void CanRunBeamOnlyAfterEveryEarlierTreatmentBeamIsDone()
        {
            List<BeamPlan> beams = Beams("S1", "B1", "B2");
            List<BeamPlanLinac> linacBeams = beams.Select(b => new BeamPlanLinac { BeamName = b.BeamName, TreatmentDeliveryType = b.TreatmentDeliveryType }).ToList();

            // S1 is a setup beam and does not count. B1 may run while it is at 99%, but B2 needs
            // B1 at 100%.
            Assert.True(Helper.CanRunBeam(beams[1], beams, Actual("B1", "99%", "B2", "0%")));
            Assert.False(Helper.CanRunBeam(beams[2], beams, Actual("B1", "99%", "B2", "0%")));
            Assert.True(Helper.CanRunBeam(beams[2], beams, Actual("B1", "100%", "B2", "0%")));
            // The linac overload follows the same rule.
            Assert.False(Helper.CanRunBeam(linacBeams[2], linacBeams, Actual("B1", "99%", "B2", "0%")));
            Assert.True(Helper.CanRunBeam(linacBeams[2], linacBeams, Actual("B1", "100%", "B2", "0%")));
        }

        [Fact]
        public void GetTreatmentStatusByTotalPercent()
        {
            List<BeamPlan> beams = Beams("S1", "B1", "B2");
            List<BeamPlanLinac> linacBeams = beams.Select(b => new BeamPlanLinac { BeamName = b.BeamName, TreatmentDeliveryType = b.TreatmentDeliveryType }).ToList();

            // Both beams at 0% gives Cancelled. On B2, 99.4% gives Pt.Treated and 99.6% gives
            // Completed, which brackets the point at which the total counts as complete.
            Assert.Equal("Cancelled", Helper.GetTreatmentStatus(Actual("B1", "0%", "B2", "0%"), beams));
            Assert.Equal("Pt.Treated", Helper.GetTreatmentStatus(Actual("B1", "100%", "B2", "99.4%"), beams));
            Assert.Equal("Completed", Helper.GetTreatmentStatus(Actual("B1", "100%", "B2", "99.6%"), beams));
            Assert.Equal("Cancelled", Helper.GetTreatmentStatus(Actual("B1", "0%", "B2", "0%"), linacBeams));
            Assert.Equal("Pt.Treated", Helper.GetTreatmentStatus(Actual("B1", "100%", "B2", "61.9933554817276%"), linacBeams));
            Assert.Equal("Completed", Helper.GetTreatmentStatus(Actual("B1", "100%", "B2", "99.6%"), linacBeams));
        }

        [Fact]
        public void GetTreatmentStatusLeavesFinishedBeamsOutOfTheExpectedTotal()
        {
            List<BeamPlan> beams = Beams("B1", "B2");
            beams[0].IsCompleted = true;

            // B1 is marked completed, so only B2 is expected. B2 at 100% completes the treatment
            // even though B1 shows 0%.
            Assert.Equal("Completed", Helper.GetTreatmentStatus(Actual("B1", "0%", "B2", "100%"), beams));
            // With B2 at 50% the treatment stays Pt.Treated, even with B1 at 100%.
            Assert.Equal("Pt.Treated", Helper.GetTreatmentStatus(Actual("B1", "100%", "B2", "50%"), beams));
        }

        [Fact]
        public void PlanIsReadAndItsRecordStatesTheDeliveredMeterset()
        {
            DicomDataSetConfig config = new DicomDataSetConfig();
            string setups = "(300a,0180) SQ (Sequence with explicit length #=1)\n";

            // Setup 2, which no beam references, comes first and has its own frame origin.
            Helper.ReadDicomNew(Plan(setups, setups + "  (fffe,e000) na\n    (300a,0182) IS [2]\n    (300b,0010) LO [OUR]\n    (300b,1080) DS [1\\2\\3]\n  (fffe,e00d) na\n"), ref config);
            Helper.WriteDicomNew(config, Actual("B1", "50%", "B2", "0%"), "4");

            // The beam gets the plan's frame origin of 10\20\30, not the 1\2\3 of setup 2.
            Assert.Equal(@"10\20\30", config.beamPlanSequence[0].FameOrigin);
            // B1 at 50% and B2 at 0% yields a single session beam, carrying the Dosage of 1 from
            // the table.
            Assert.Equal("1", SessionBeams().Single().GetString(DicomTags.DeliveredPrimaryMeterset, ""));
            config = new DicomDataSetConfig();
            // Renaming the beam sequence tag leaves the reader with no beams.
            Helper.ReadDicomNew(Plan("(300a,00b0) SQ", "(300a,03a2) SQ"), ref config);
            Assert.Empty(config.beamPlanSequence);
        }

        [Fact]
        public void LinacPlanIsReadAndItsRecordWrittenUpToPointIndex()
        {
            DicomDataSetConfig config = new DicomDataSetConfig();

            Helper.ReadDicomLinacNew(Plan(), ref config);
            Helper.WriteDicomLinacNew(config, Actual("B1", "50%", "B2", "0%"), "4");

            BeamPlanLinac b1 = config.beamPlanLinacSequence[0];
            // Treatment beams come before setup beams in the order read.
            Assert.Equal(new[] { "B1", "B2", "S1", "S2" }, config.beamPlanLinacSequence.Select(b => b.BeamName));
            Assert.Equal(0.8, b1.toleranceTable.GantryAngleTolerance);
            Assert.Equal(new[] { 0.0, 2.0 }, b1.angleContentSequenceLinac.Select(a => a.TreatmentVolume));
            Assert.Equal(new[] { 10.0, 50.0 }, b1.angleContentSequenceLinac.Select(a => a.GantryAngle));
            Assert.Equal(@"-50\50", b1.angleContentSequenceLinac[0].beamLimitingDevicePositionSequence.Single().LeafJawPositions);
            DcmDataset beam = SessionBeams().Single();
            // Only B1 is written. Its termination status is MACHINE, its code is 7 from the
            // Interlock column, and its meterset is 1 from the Dosage column.
            Assert.Equal(new[] { "B1", "MACHINE", "7", "1" }, new[] { beam.GetString(DicomTags.BeamName, ""), beam.GetString(DicomTags.TreatmentTerminationStatus, ""), beam.GetString(DicomTags.TreatmentTerminationCode, ""), beam.GetString(DicomTags.DeliveredPrimaryMeterset, "") });
            DcmDataset point = beam.GetSQ(DicomTags.ControlPointDeliverySequence).SequenceItems.Single().Dataset;
            // PointIndex 0 limits the record to one control point, which carries the table's
            // Dosage of 1 and Angle of 220.
            Assert.Equal(new[] { "1", "220" }, new[] { point.GetString(DicomTags.DeliveredMeterset, ""), point.GetString(DicomTags.GantryAngle, "") });
        }

        [Fact]
        public void RecordHelperKeepsAFinishedLastBeamAndAppendsTheRest()
        {
            DicomDataSetConfig config = new DicomDataSetConfig();
            Helper.ReadDicomNew(Plan(), ref config);
            string record = TestStore.Dicom("record", Path.Combine(TestStore.ReceiveDir, "old.dcm"));
            DealRecordNewDataHelper helper = new DealRecordNewDataHelper(record, config);

            // The message for B1 is 2|30|100. B2 is not in the old record, so its message is
            // empty.
            Assert.Equal("2|30|100", helper.GetRecordBeamMessage("B1"));
            Assert.Equal("", helper.GetRecordBeamMessage("B2"));
            helper.CreateNewReordList(config, Actual("B1", "100%", "B2", "50%"), "3");

            DcmDataset[] beams = SessionBeams();
            Assert.Equal(new[] { "B1", "B2" }, beams.Select(b => b.GetString(DicomTags.BeamName, "")));
            // B1 at 100% keeps its old control point with gantry angle 30.
            Assert.Equal("30", beams[0].GetSQ(DicomTags.ControlPointDeliverySequence).SequenceItems[1].Dataset.GetString(DicomTags.GantryAngle, ""));
            // B2 is appended from the table, so it has Angle 220 and meterset 1.
            Assert.Equal("220", beams[1].GetSQ(DicomTags.ControlPointDeliverySequence).SequenceItems[1].Dataset.GetString(DicomTags.GantryAngle, ""));
            Assert.Equal("1", beams[1].GetString(DicomTags.DeliveredPrimaryMeterset, ""));
            // The written file's name differs from 1.2.3.4.100.30.
            Assert.NotEqual("1.2.3.4.100.30", Path.GetFileNameWithoutExtension(Directory.GetFiles(TestStore.SendDir).Single()));
        }

        [Fact]
        public void LinacRecordHelperRebuildsAnUnfinishedLastBeam()
        {
            DicomDataSetConfig config = new DicomDataSetConfig();
            Helper.ReadDicomLinacNew(Plan(), ref config);
            // The old record's B1 meterset is lowered from 2 to 1, and its message changes to
            // 1|30|50.
            string record = TestStore.Dicom("record", Path.Combine(TestStore.ReceiveDir, "old.dcm"), "(3008,0044) DS [2]", "(3008,0044) DS [1]");
            DealRecordLinacNewDataHelper helper = new DealRecordLinacNewDataHelper(record, config);

            Assert.Equal("1|30|50", helper.GetRecordBeamMessage("B1"));
            helper.CreateNewReordList(config, Actual("B1", "50%", "B2", "0%"), "3");

            DcmDataset beam = SessionBeams().Single();
            Assert.Equal(new[] { "B1", "1" }, new[] { beam.GetString(DicomTags.BeamName, ""), beam.GetString(DicomTags.DeliveredPrimaryMeterset, "") });
            // With B1 at 50%, the last beam is rebuilt from the table, with a single control point
            // at 220 instead of the old record's 30.
            Assert.Equal("220", beam.GetSQ(DicomTags.ControlPointDeliverySequence).SequenceItems.Single().Dataset.GetString(DicomTags.GantryAngle, ""));
        }

        [Fact]
        public void CouchCompensationRotatesInEachOrder()
        {
            double r = System.Math.PI / 2;

            // A quarter turn about each axis takes the unit x vector to a different axis depending
            // on the order: y for XZY, z for ZYX, and back to x for ZXY.
            Assert.Equal(new[] { 0.0, 1.0, 0.0 }, TranslationbyCompensationAngle.OffectCompensateRotationXZY(1, 0, 0, r, r, r));
            Assert.Equal(new[] { 0.0, 0.0, 1.0 }, TranslationbyCompensationAngle.OffectCompensateRotationZYX(1, 0, 0, r, r, r));
            Assert.Equal(new[] { 1.0, 0.0, 0.0 }, TranslationbyCompensationAngle.OffectCompensateRotationZXY(1, 0, 0, r, r, r));
        }
    }
}
