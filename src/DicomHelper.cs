/*
 * Loads RT plan DICOM files with the Dicom library, classifies and validates them, and builds new
 * plan files from a DicomDataSetConfig plus a per-beam progress DataTable. Reading and writing
 * pass one DicomDataSetConfig through a fixed sequence of read or write helpers. On writing, a
 * freshly generated SOP Instance UID goes to both the descriptive writer and the final file
 * writer. DicomFileIntegrityCheck first loads range thresholds into the RangeOfTreatmentParameters
 * singleton, then runs BeamDataValidationCheck and its control point, dose, gantry, couch and leaf
 * checks, which read those thresholds, before testing required tags. Fault texts collect in
 * faultInfo and warning texts in warningInfo, newline-separated, while one bool reports whether
 * anything failed. The progress methods read DataTable rows by their Type, BeamName and Percent
 * columns, where Percent is a string ending in a percent sign.
 */
using Dicom;
using Dicom.Data;
using TORVORO.Helper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;

namespace TORVORO.OIS
{
    /// <summary>
    /// Used through the Instance singleton; apart from the static UID field it holds no state, so
    /// every method works only on its parameters and the threshold singletons.
    /// </summary>
    public class DicomHelper
    {
        /// <summary>
        /// Lazily created single instance; volatile so the unlocked first null test in Instance
        /// sees a fully constructed object.
        /// </summary>
        private static volatile DicomHelper instance;
        /// <summary>
        /// Lock object used only by Instance to serialize the first creation.
        /// </summary>
        private static readonly object syncRoot = new object();
        /// <summary>
        /// UID of the file being written. Being static, it is replaced by each Write call, so after
        /// a call it holds the UID of the last file written through any caller.
        /// </summary>
        private static DicomUID m_SOPInstanceUID = null;



        /// <summary>
        /// Private so that Instance is the only way to obtain an object.
        /// </summary>
        private DicomHelper() { }

        public static DicomHelper Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from each creating one.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new DicomHelper();
                        }
                    }
                }
                return instance;
            }

        }

        /// <summary>
        /// Loads the file at filepath and runs the read helpers over its file meta information and
        /// dataset, in the order meta, descriptive, patient, study, machine, beam plan. The helper
        /// objects are not used after construction; the method returns nothing, so dataconfig,
        /// passed by reference to each helper, is its only output. Load errors are not caught here
        /// and reach the caller.
        /// </summary>
        public void ReadDicomNew(string filepath, ref DicomDataSetConfig dataconfig)
        {


            // Each Read method loads the file itself; nothing is cached between calls.
            DicomFileFormat dicomfileformat = new DicomFileFormat();
            dicomfileformat.Load(filepath, null, DicomReadOptions.Default);
            DcmDataset dataset = dicomfileformat.Dataset;
            DcmFileMetaInfo metainfo = dicomfileformat.FileMetaInfo;

            ReadFileMetaInfoDataHelper readfilemetainfodatahelper = new ReadFileMetaInfoDataHelper(metainfo, ref dataconfig);
            ReadDescriptiveInfoDataHelper readdescriptiveinfodatahelper = new ReadDescriptiveInfoDataHelper(dataset, ref dataconfig);
            ReadPatientInfoDataHelper readpatientinfodatahelper = new ReadPatientInfoDataHelper(dataset, ref dataconfig);
            ReadStudyInfoDataHelper readstudyinfodatahelper = new ReadStudyInfoDataHelper(dataset, ref dataconfig);
            ReadMachineInfoDataHelper readmachineinfodatahelper = new ReadMachineInfoDataHelper(dataset, ref dataconfig);
            // Uses the non-Linac beam plan reader; ReadDicomLinacNew differs from this method only
            // on this line.
            ReadBeamPlanDataHelper readbeamplandatahelper = new ReadBeamPlanDataHelper(dataset, ref dataconfig);


        }
        /// <summary>
        /// Builds a new dataset from dataconfig and writes it out. The UID is generated first
        /// because both the descriptive writer and WriteDicomFile take it, so the dataset and the
        /// written file carry the same UID. dataTable and currentFractionNumber are passed only to
        /// the beam plan writer.
        /// </summary>
        public void WriteDicomNew(DicomDataSetConfig dataconfig, DataTable dataTable, string currentFractionNumber)
        {
            m_SOPInstanceUID = DicomUID.Generate();

            // Starts empty; each writer below adds to it through its ref parameter before the
            // dataset is written.
            DcmDataset dataset = new DcmDataset();

            WriteDescriptiveInfoDataHelper writedescriptivedatahelper = new WriteDescriptiveInfoDataHelper(ref dataset, dataconfig, m_SOPInstanceUID);
            WritePatientInfoDataHelper writepatientdatahelper = new WritePatientInfoDataHelper(ref dataset, dataconfig);
            WriteEquipmentInfoDataHelper writeequipmentdatahelper = new WriteEquipmentInfoDataHelper(ref dataset, dataconfig);
            WriteStudyInfoDataHelper writestudydatahelper = new WriteStudyInfoDataHelper(ref dataset, dataconfig);
            WriteMachineInfoDataHelper writemachinedatahelper = new WriteMachineInfoDataHelper(ref dataset, dataconfig);
            WriteBeamPlanInfoDataHelper writebeamplandatahelper = new WriteBeamPlanInfoDataHelper(ref dataset, dataconfig, dataTable, currentFractionNumber);
            WriteOtherInfoDataHelper writeotherinfodatahelper = new WriteOtherInfoDataHelper(ref dataset, dataconfig);

            // Runs last, after every writer has filled the dataset.
            WriteDicomHelper.WriteDicomFile(dataset, dataconfig, m_SOPInstanceUID);
        }

        /// <summary>
        /// Same flow as ReadDicomNew, except that the beam plan is read with
        /// ReadBeamPlanLinacDataHelper.
        /// </summary>
        public void ReadDicomLinacNew(string filepath, ref DicomDataSetConfig dataconfig)
        {


            DicomFileFormat dicomfileformat = new DicomFileFormat();
            dicomfileformat.Load(filepath, null, DicomReadOptions.Default);
            DcmDataset dataset = dicomfileformat.Dataset;
            DcmFileMetaInfo metainfo = dicomfileformat.FileMetaInfo;

            ReadFileMetaInfoDataHelper readfilemetainfodatahelper = new ReadFileMetaInfoDataHelper(metainfo, ref dataconfig);
            ReadDescriptiveInfoDataHelper readdescriptiveinfodatahelper = new ReadDescriptiveInfoDataHelper(dataset, ref dataconfig);
            ReadPatientInfoDataHelper readpatientinfodatahelper = new ReadPatientInfoDataHelper(dataset, ref dataconfig);
            ReadStudyInfoDataHelper readstudyinfodatahelper = new ReadStudyInfoDataHelper(dataset, ref dataconfig);
            ReadMachineInfoDataHelper readmachineinfodatahelper = new ReadMachineInfoDataHelper(dataset, ref dataconfig);
            ReadBeamPlanLinacDataHelper readbeamplandatahelper = new ReadBeamPlanLinacDataHelper(dataset, ref dataconfig);


        }
        /// <summary>
        /// Same flow as WriteDicomNew, with WriteBeamPlanInfoLinacDataHelper in place of the beam
        /// plan writer; it also replaces the shared static UID.
        /// </summary>
        public void WriteDicomLinacNew(DicomDataSetConfig dataconfig, DataTable dataTable, string currentFractionNumber)
        {
            m_SOPInstanceUID = DicomUID.Generate();

            DcmDataset dataset = new DcmDataset();

            WriteDescriptiveInfoDataHelper writedescriptivedatahelper = new WriteDescriptiveInfoDataHelper(ref dataset, dataconfig, m_SOPInstanceUID);
            WritePatientInfoDataHelper writepatientdatahelper = new WritePatientInfoDataHelper(ref dataset, dataconfig);
            WriteEquipmentInfoDataHelper writeequipmentdatahelper = new WriteEquipmentInfoDataHelper(ref dataset, dataconfig);
            WriteStudyInfoDataHelper writestudydatahelper = new WriteStudyInfoDataHelper(ref dataset, dataconfig);
            WriteMachineInfoDataHelper writemachinedatahelper = new WriteMachineInfoDataHelper(ref dataset, dataconfig);
            WriteBeamPlanInfoLinacDataHelper writebeamplandatahelper = new WriteBeamPlanInfoLinacDataHelper(ref dataset, dataconfig, dataTable, currentFractionNumber);
            WriteOtherInfoDataHelper writeotherinfodatahelper = new WriteOtherInfoDataHelper(ref dataset, dataconfig);

            WriteDicomHelper.WriteDicomFile(dataset, dataconfig, m_SOPInstanceUID);
        }

        /// <summary>
        /// Classifies a plan file as "Linac" or "Gama" from the first beam whose
        /// TreatmentDeliveryType is exactly TREATMENT. It uses that beam's lowercased
        /// ManufacturersModelName and, for four of the five listed models, its RadiationSourceType.
        /// It returns an empty string when there is no BeamSequence, no TREATMENT beam, an unlisted
        /// model, or a source type that is neither focusedco60 nor conformallinac. Example: a first
        /// TREATMENT beam whose source type reads "FocusedCo60 " lowercases and trims to
        /// focusedco60 and yields Gama.
        /// </summary>
        public string GetPlanType(string filepath)
        {
            string plantype = "";
            DicomFileFormat dicomfileformat = new DicomFileFormat();
            dicomfileformat.Load(filepath, null, DicomReadOptions.Default);
            DcmDataset dataset = dicomfileformat.Dataset;

            DcmItemSequence beamsequence = (DcmItemSequence)dataset.GetItem(DicomTags.BeamSequence);
            if (beamsequence != null)
            {
                if (beamsequence.SequenceItems.Any())
                {
                    foreach (DcmItemSequenceItem item in beamsequence.SequenceItems)
                    {
                        // The comparison is exact and case-sensitive, so a lowercase or padded
                        // value is not treated as TREATMENT.
                        if (item.Dataset.GetElement(DicomTags.TreatmentDeliveryType).GetValueString() == "TREATMENT")
                        {
                            string manufacturer_model_name = item.Dataset.GetElement(DicomTags.ManufacturersModelName).GetValueString().ToLower();
                            string radiationsourcetype = "";
                            // Matching is on the lowercased name; an unlisted model falls to
                            // default and leaves plantype empty.
                            switch (manufacturer_model_name)
                            {
                                case "taichia":
                                    plantype = "Linac";
                                    break;
                                case "taichib":
                                    radiationsourcetype = item.Dataset.GetElement(DicomTags.RadiationSourceType).GetValueString().ToLower();
                                    // TrimEnd removes trailing spaces, such as DICOM's even-length
                                    // padding, before the compare; when neither string matches,
                                    // plantype stays empty.
                                    if (radiationsourcetype.ToLower().TrimEnd() == "focusedco60") plantype = "Gama";
                                    if (radiationsourcetype.ToLower().TrimEnd() == "conformallinac") plantype = "Linac";
                                    break;
                                case "cyberay":
                                    radiationsourcetype = item.Dataset.GetElement(DicomTags.RadiationSourceType).GetValueString().ToLower();
                                    if (radiationsourcetype.ToLower().TrimEnd() == "focusedco60") plantype = "Gama";
                                    if (radiationsourcetype.ToLower().TrimEnd() == "conformallinac") plantype = "Linac";
                                    break;
                                case "taichic":
                                    // This case alone tests that the tag exists, and it falls back
                                    // to Gama when the tag is absent.
                                    if (item.Dataset.Contains(DicomTags.RadiationSourceType))
                                    {
                                        radiationsourcetype = item.Dataset.GetElement(DicomTags.RadiationSourceType).GetValueString().ToLower();
                                        if (radiationsourcetype.ToLower().TrimEnd() == "focusedco60") plantype = "Gama";
                                        if (radiationsourcetype.ToLower().TrimEnd() == "conformallinac") plantype = "Linac";
                                    }
                                    else
                                    {
                                        plantype = "Gama";
                                    }
                                    break;
                                case "3b":
                                    radiationsourcetype = item.Dataset.GetElement(DicomTags.RadiationSourceType).GetValueString().ToLower();
                                    if (radiationsourcetype.ToLower().TrimEnd() == "focusedco60") plantype = "Gama";
                                    if (radiationsourcetype.ToLower().TrimEnd() == "conformallinac") plantype = "Linac";
                                    break;
                                default:
                                    break;
                            }
                            // Leaves the loop after the first TREATMENT beam whether or not a plan
                            // type was found, so later beams never decide the result.
                            break;
                        }
                    }
                }
            }

            return plantype;
        }

        /// <summary>
        /// Returns the lowercased ManufacturersModelName of the first beam whose
        /// TreatmentDeliveryType is exactly TREATMENT. It returns an empty string when the dataset
        /// has no BeamSequence or no such beam.
        /// </summary>
        public string GetPlanManufacturersModelName(DcmDataset dataset)
        {
            string manufacturers_model_name = "";
            if (!dataset.Contains(DicomTags.BeamSequence))
            {
                return "";
            }
            DcmItemSequence beamsequence = (DcmItemSequence)dataset.GetItem(DicomTags.BeamSequence);
            if (beamsequence != null)
            {
                if (beamsequence.SequenceItems.Any())
                {
                    foreach (DcmItemSequenceItem item in beamsequence.SequenceItems)
                    {
                        if (item.Dataset.GetElement(DicomTags.TreatmentDeliveryType).GetValueString() == "TREATMENT")
                        {
                            manufacturers_model_name = item.Dataset.GetElement(DicomTags.ManufacturersModelName).GetValueString().ToLower();
                            break;
                        }
                    }
                }
            }
            return manufacturers_model_name;
        }

        /// <summary>
        /// 判断Patient Fame Origin是否为空，为空则不开放患者位置预览
        /// </summary>
        /// <param name="dcmDataset"></param>
        /// <returns></returns>
        public bool HasPatientFameOrigin(DcmDataset dcmDataset)
        {
            // Only the first PatientSetupSequence item decides the result, because every branch
            // inside the loop returns on that item. An absent or empty sequence gives false.
            if (dcmDataset.Contains(DicomTags.PatientSetupSequence))
            {
                DcmItemSequence PatientSetupSequence = (DcmItemSequence)dcmDataset.GetItem(DicomTags.PatientSetupSequence);
                foreach (var item in PatientSetupSequence.SequenceItems)
                {
                    // The private tag (300B,1080) is read with GB2312 as its character set and
                    // counts as present only if its string value is non-empty.
                    if (Dicom.OUR.DicomPrivateTag.IsExistPrivateTag(item.Dataset, 0x300B, 0x1080))
                    {
                        string patientFameOriginString = Dicom.OUR.DicomPrivateTag.GetPrivateTagValueString(item.Dataset, 0x300B, 0x1080, "GB2312");
                        if (!string.IsNullOrEmpty(patientFameOriginString))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Tells whether beamPlan may run: every TREATMENT beam listed before it must have an
        /// Actual row whose Percent is exactly "100%". Beams of other delivery types are dropped
        /// first, so they neither block nor count. If beamPlan's name is not among the TREATMENT
        /// beams, FindIndex gives -1, the loop never runs and the answer is true. Example: for
        /// TREATMENT beams A, B, C with Actual rows "100%" and "40%", checking C stops at B and
        /// returns false, while checking A returns true.
        /// </summary>
        public bool CanRunBeam(BeamPlan beamPlan, List<BeamPlan> beamPlans, DataTable dataTable)
        {
            bool canRun = true;
            // Reassigns the parameter to a filtered copy; the caller's list is left unchanged.
            beamPlans = beamPlans.Where(o => o.TreatmentDeliveryType == "TREATMENT").ToList();
            int beamIndex = beamPlans.FindIndex(o => o.BeamName == beamPlan.BeamName);
            for (int i = 0; i < beamIndex; i++)
            {
                // The Percent test compares strings, so a value written as "100.0%" counts as
                // unfinished. With duplicate beam names, FindIndex above takes the first match.
                DataRow beamRow = CommonHelper.GetBeamDataRow(beamPlans[i].BeamName, "Actual", dataTable);
                if (beamRow["Percent"].ToString() != "100%")
                {
                    canRun = false;
                    break;
                }
            }
            return canRun;
        }

        /// <summary>
        /// Same rule as the BeamPlan overload, applied to a BeamPlanLinac list.
        /// </summary>
        public bool CanRunBeam(BeamPlanLinac beamPlan, List<BeamPlanLinac> beamPlans, DataTable dataTable)
        {
            bool canRun = true;
            beamPlans = beamPlans.Where(o => o.TreatmentDeliveryType == "TREATMENT").ToList();
            int beamIndex = beamPlans.FindIndex(o => o.BeamName == beamPlan.BeamName);
            for (int i = 0; i < beamIndex; i++)
            {
                DataRow beamRow = CommonHelper.GetBeamDataRow(beamPlans[i].BeamName, "Actual", dataTable);
                if (beamRow["Percent"].ToString() != "100%")
                {
                    canRun = false;
                    break;
                }
            }
            return canRun;
        }

        /// <summary>
        /// Sums the Actual Percent values of the TREATMENT beams not yet completed and compares the
        /// sum with 100 per such beam. A sum of zero gives "Cancelled", a sum below the full total
        /// gives "Pt.Treated", and any other sum gives "Completed". Example: two such beams with
        /// Actual rows "100%" and "50%" sum to 150, which is below 200, so the result is
        /// Pt.Treated.
        /// </summary>
        public string GetTreatmentStatus(DataTable dataTable, List<BeamPlan> beamPlans)
        {
            // Completed beams are left out of the expected total, and their Actual rows add nothing.
            beamPlans = beamPlans.Where(o => o.TreatmentDeliveryType == "TREATMENT" && !o.IsCompleted).ToList();
            int totalPercent = 0;
            foreach (DataRow row in dataTable.Rows)
            {
                // Rows whose BeamName matches no remaining beam, completed beams included, are
                // skipped.
                if (row["Type"].ToString() == "Actual" && beamPlans.Exists(o => o.BeamName == row["BeamName"].ToString()))
                {
                    string percent = row["Percent"].ToString();
                    // Drops the last character, expected to be the percent sign, parses the rest
                    // and rounds with Convert.ToInt32, which rounds halves to even: "50.5%" adds
                    // 50 and "49.6%" adds 50. A value without the sign loses its last digit
                    // instead ("100" adds 10), and an empty or non-numeric value throws.
                    totalPercent += Convert.ToInt32(double.Parse(percent.Substring(0, percent.Length - 1)));
                }
            }
            string status;
            // With no remaining beam every row is skipped, so the sum stays 0 and the result is
            // Cancelled.
            if (totalPercent == 0) status = "Cancelled";
            else if (totalPercent < beamPlans.Count * 100) status = "Pt.Treated";
            else status = "Completed";
            return status;
        }

        /// <summary>
        /// Linac variant: it counts every Actual row in the table, whatever its BeamName, against
        /// 100 per TREATMENT beam, and it does not leave out completed beams. Example: one
        /// TREATMENT beam and two Actual rows of "60%" sum to 120, which is not below 100, so the
        /// result is Completed.
        /// </summary>
        public string GetTreatmentStatus(DataTable dataTable, List<BeamPlanLinac> beamPlans)
        {
            beamPlans = beamPlans.Where(o => o.TreatmentDeliveryType == "TREATMENT").ToList();
            int totalPercent = 0;
            foreach (DataRow row in dataTable.Rows)
            {
                if (row["Type"].ToString() == "Actual")
                {
                    string percent = row["Percent"].ToString();
                    // Same percent parsing and rounding as the BeamPlan overload.
                    totalPercent += Convert.ToInt32(double.Parse(percent.Substring(0, percent.Length - 1)));
                }
            }
            string status;
            if (totalPercent == 0) status = "Cancelled";
            else if (totalPercent < beamPlans.Count * 100) status = "Pt.Treated";
            else status = "Completed";
            return status;
        }

        /// <summary>
        /// Sets the threshold singletons that the range checks below read. With no file, only the
        /// treatment thresholds are reset to a new default object, and the QA thresholds keep
        /// whatever they held. With a file, the same XML text is deserialized once as treatment
        /// thresholds and once as QA thresholds.
        /// </summary>
        private void LoadRangeOfTreatmentParam(string path)
        {
            if (!File.Exists(path))
            {
                RangeOfTreatmentParameters.Instance.TreatmentParamThresholdValue = new TreatmentParamThresholdValue();
            }
            else
            {
                // File.ReadAllText is called separately for each target, so the file is read
                // twice.
                RangeOfTreatmentParameters.Instance.TreatmentParamThresholdValue = TORVORO.Common.XmlConvert.DeserializeObject<TreatmentParamThresholdValue>(File.ReadAllText(path));
                QARangeOfTreatmentParameters.Instance.QAParamThresholdValue = TORVORO.Common.XmlConvert.DeserializeObject<QAParamThresholdValue>(File.ReadAllText(path));
            }
        }

        #region 数据合法性检查
        /// <summary>
        /// Check the dicom file.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool DicomFileIntegrityCheck(string path, ref string warningInfo, ref string faultInfo)
        {
            // Checks a plan file and returns false if any check fails, appending each message to
            // faultInfo or warningInfo. A message is added only if the target string does not
            // already contain it, and always after a newline, so the first message starts with a
            // line break. faultInfo should be non-null; a null faultInfo makes the first Contains
            // call throw, which the catch turns into false. Missing demographic tags go to
            // warningInfo but still make the result false, and so does every approval, dose and
            // range message from BeamDataValidationCheck.
            bool legal = true;

            try
            {
                DicomFileFormat dicomfileformat = new DicomFileFormat();
                // Any load or parse error lands in the catch at the end, which marks the file
                // illegal and appends the exception text to faultInfo.
                dicomfileformat.Load(path, null, DicomReadOptions.Default);
                DcmDataset dataset = dicomfileformat.Dataset;

                // Beam data validation, against the ranges of Config/RangeOfTreatmentParameters.xml
                // or the classes' defaults when there is none.
                LoadRangeOfTreatmentParam(CommonHelper.GetStartDirectory() + "\\Config\\RangeOfTreatmentParameters.xml");
                // Threshold loading has to come first, because BeamDataValidationCheck and the
                // checks it calls read RangeOfTreatmentParameters.Instance. Its messages go to
                // warningInfo, not faultInfo.
                if (!BeamDataValidationCheck(dataset, ref warningInfo))
                {
                    legal = false;
                }

                // From here on, each missing tag adds a fault but checking continues, so one call
                // reports every gap it finds.
                if (!dataset.Contains(DicomTags.RTPlanName))
                {
                    legal = false;
                    string faultInfo_ = "The Dicom File Missing RTPlanName(300A,0003)!";
                    // Dedup pattern used by every check below: a message already in faultInfo is
                    // not appended again, so repeated calls with the same strings do not duplicate
                    // it.
                    faultInfo = faultInfo + (faultInfo.Contains(faultInfo_) ? string.Empty : "\n" + faultInfo_);
                }
                // Presence only; the value of (300B,1027) is not examined.
                if (!Dicom.OUR.DicomPrivateTag.IsExistPrivateTag(dataset, 0x300B, 0x1027))
                {
                    legal = false;
                    string faultInfo_ = "The Dicom File Missing PlanDoctor(300B,1027)!";
                    faultInfo = faultInfo + (faultInfo.Contains(faultInfo_) ? string.Empty : "\n" + faultInfo_);
                }
                if (!dataset.Contains(DicomTags.FractionGroupSequence))
                {
                    legal = false;
                    string faultInfo_ = "The Dicom File Missing FractionGroupSequence(300a,0070)!";
                    faultInfo = faultInfo + (faultInfo.Contains(faultInfo_) ? string.Empty : "\n" + faultInfo_);
                }
                else
                {
                    // Only the first fraction group is examined, and an empty sequence passes both
                    // of these checks without a message.
                    DcmItemSequence fractionGroupSequence = (DcmItemSequence)dataset.GetItem(DicomTags.FractionGroupSequence);  //read FractionGroupSequence
                    if (fractionGroupSequence != null)
                    {
                        if (fractionGroupSequence.SequenceItems.Count > 0)
                        {
                            if (!fractionGroupSequence.SequenceItems[0].Dataset.Contains(DicomTags.NumberOfFractionsPlanned))
                            {
                                legal = false;
                                string faultInfo_ = "The Dicom File Missing NumberOfFractionsPlanned(300a,0078)!";
                                faultInfo = faultInfo + (faultInfo.Contains(faultInfo_) ? string.Empty : "\n" + faultInfo_);
                            }

                            if (!fractionGroupSequence.SequenceItems[0].Dataset.Contains(DicomTags.NumberOfBeams))
                            {
                                legal = false;
                                string faultInfo_ = "The Dicom File Missing NumberOfBeams(300a,0080)!";
                                faultInfo = faultInfo + (faultInfo.Contains(faultInfo_) ? string.Empty : "\n" + faultInfo_);
                            }
                        }
                    }
                }

                if (!dataset.Contains(DicomTags.BeamSequence))
                {
                    legal = false;
                    string faultInfo_ = "The Dicom File Missing BeamSequence(300a,00b0)!";
                    faultInfo = faultInfo + (faultInfo.Contains(faultInfo_) ? string.Empty : "\n" + faultInfo_);
                }
                else
                {
                    DcmItemSequence beamSequence = (DcmItemSequence)dataset.GetItem(DicomTags.BeamSequence);    //read BeamSequence
                    if (beamSequence != null)
                    {
                        if (beamSequence.SequenceItems.Count > 0)
                        {
                            // TreatmentMachineName is required on the first beam only; later beams
                            // are not checked for it.
                            if (!beamSequence.SequenceItems[0].Dataset.Contains(DicomTags.TreatmentMachineName))
                            {
                                legal = false;
                                string faultInfo_ = "The Dicom File Missing TreatmentMachineName(300a,00b2)!";
                                faultInfo = faultInfo + (faultInfo.Contains(faultInfo_) ? string.Empty : "\n" + faultInfo_);
                            }
                        }
                    }
                }

                //检查SetupDevice
                string strsetup = string.Empty;
                // Looks for the first non-empty SetupDeviceType across all patient setup items and
                // their setup devices. strsetup then selects the extra beam checks: LASER_POINTER
                // for non-TREATMENT beams and DISTANCE_METER for TREATMENT beams.
                DcmItemSequence patientsetupsequence = (DcmItemSequence)dataset.GetItem(DicomTags.PatientSetupSequence);
                if (patientsetupsequence != null && patientsetupsequence.SequenceItems.Any())
                {
                    foreach (DcmItemSequenceItem item in patientsetupsequence.SequenceItems)
                    {
                        DcmItemSequence setupdevicesequence = (DcmItemSequence)item.Dataset.GetItem(DicomTags.SetupDeviceSequence);
                        if (setupdevicesequence != null && setupdevicesequence.SequenceItems.Any())
                        {
                            foreach (DcmItemSequenceItem setupdeviceitem in setupdevicesequence.SequenceItems)
                            {
                                if (setupdeviceitem.Dataset.Contains(DicomTags.SetupDeviceType))
                                {
                                    strsetup = setupdeviceitem.Dataset.GetElement(DicomTags.SetupDeviceType).GetValueString();
                                    // Stops at the first device that has the tag even if its value
                                    // is empty; the outer loop goes on to the next setup item only
                                    // when that value was empty.
                                    break;
                                }

                            }
                            if (!string.IsNullOrEmpty(strsetup))
                            {
                                break;
                            }
                        }
                    }
                }

                // No device type at all, or only empty ones, is a fault.
                if (string.IsNullOrEmpty(strsetup))
                {
                    legal = false;
                    string faultInfo_ = "The Dicom File Missing SetupDeviceType(300A,01B6)!";
                    faultInfo = faultInfo + (faultInfo.Contains(faultInfo_) ? string.Empty : "\n" + faultInfo_);
                }


                if (!dataset.Contains(DicomTags.StudyInstanceUID))
                {
                    legal = false;
                    string faultInfo_ = "The Dicom File Missing StudyInstanceUID(0020,000d)!";
                    faultInfo = faultInfo + (faultInfo.Contains(faultInfo_) ? string.Empty : "\n" + faultInfo_);
                }
                if (!dataset.Contains(DicomTags.SeriesInstanceUID))
                {
                    legal = false;
                    string faultInfo_ = "The Dicom File Missing SeriesInstanceUID(0020,000e)!";
                    faultInfo = faultInfo + (faultInfo.Contains(faultInfo_) ? string.Empty : "\n" + faultInfo_);
                }

                if (!dataset.Contains(DicomTags.RTPlanDate))
                {
                    legal = false;
                    string faultInfo_ = "The Dicom File Missing RTPlanDate(300A,0006)!";
                    faultInfo = faultInfo + (faultInfo.Contains(faultInfo_) ? string.Empty : "\n" + faultInfo_);
                }
                if (!dataset.Contains(DicomTags.PatientID))
                {
                    legal = false;
                    string faultInfo_ = "The Dicom File Missing PatientID(0010,0020)!";
                    faultInfo = faultInfo + (faultInfo.Contains(faultInfo_) ? string.Empty : "\n" + faultInfo_);
                }
                if (!dataset.Contains(DicomTags.PatientsName))
                {
                    legal = false;
                    string faultInfo_ = "The Dicom File Missing PatientsName(0010,0010)!";
                    faultInfo = faultInfo + (faultInfo.Contains(faultInfo_) ? string.Empty : "\n" + faultInfo_);
                }
                // From here to PatientComments the messages go to warningInfo, yet each one still
                // sets legal to false.
                if (!dataset.Contains(DicomTags.PatientsSex))
                {
                    legal = false;
                    string faultInfo_ = "The Dicom File Missing PatientsSex(0010,0040)!";
                    warningInfo = warningInfo + (warningInfo.Contains(faultInfo_) ? string.Empty : "\n" + faultInfo_);
                }
                if (!dataset.Contains(DicomTags.PatientsBirthDate))
                {
                    legal = false;
                    string faultInfo_ = "The Dicom File Missing PatientsBirthDate(0010,0030)!";
                    warningInfo = warningInfo + (warningInfo.Contains(faultInfo_) ? string.Empty : "\n" + faultInfo_);
                }
                if (!dataset.Contains(DicomTags.PatientsAddress))
                {
                    legal = false;
                    string faultInfo_ = "The Dicom File Missing PatientsAddress(0010,1040)!";
                    warningInfo = warningInfo + (warningInfo.Contains(faultInfo_) ? string.Empty : "\n" + faultInfo_);
                }
                if (!dataset.Contains(DicomTags.PatientsTelephoneNumbers))
                {
                    legal = false;
                    string faultInfo_ = "The Dicom File Missing PatientsTelephoneNumbers(0010,2154)!";
                    warningInfo = warningInfo + (warningInfo.Contains(faultInfo_) ? string.Empty : "\n" + faultInfo_);
                }
                if (!dataset.Contains(DicomTags.PatientComments))
                {
                    legal = false;
                    string faultInfo_ = "The Dicom File Missing PatientComments(0010,4000)!";
                    warningInfo = warningInfo + (warningInfo.Contains(faultInfo_) ? string.Empty : "\n" + faultInfo_);
                }
                // BeamSequence presence is checked a second time here. Its message is the earlier
                // one, so it is not added twice.
                if (!dataset.Contains(DicomTags.BeamSequence))
                {
                    legal = false;
                    string faultInfo_ = "The Dicom File Missing BeamSequence(300a,00b0)!";
                    faultInfo = faultInfo + (faultInfo.Contains(faultInfo_) ? string.Empty : "\n" + faultInfo_);
                }
                else
                {
                    DcmItemSequence beamSequence = (DcmItemSequence)dataset.GetItem(DicomTags.BeamSequence);    //read BeamSequence
                    if (beamSequence != null)
                    {
                        if (beamSequence.SequenceItems.Count > 0)
                        {
                            #region check Beam Tag in dicom file
                            DcmItemSequenceItem item;
                            // Every beam item is checked, not only the first. Per-beam messages
                            // that embed the beam name appear once per beam, while the others
                            // appear once in total.
                            for (int i = 0; i < beamSequence.SequenceItems.Count; i++)
                            {
                                item = beamSequence.SequenceItems[i];

                                if (!item.Dataset.Contains(DicomTags.TreatmentDeliveryType))
                                {
                                    legal = false;
                                    string faultInfo_ = "The Dicom File Missing TreatmentDeliveryType(300a,00ce)!";
                                    faultInfo = faultInfo + (faultInfo.Contains(faultInfo_) ? string.Empty : "\n" + faultInfo_);
                                }
                                if (!item.Dataset.Contains(DicomTags.BeamNumber))
                                {
                                    legal = false;
                                    string faultInfo_ = "The Dicom File Missing BeamNumber(300a,00c0)!";
                                    faultInfo = faultInfo + (faultInfo.Contains(faultInfo_) ? string.Empty : "\n" + faultInfo_);
                                }
                                // A TREATMENT beam also needs CollimatorDiameter1; other beams do
                                // not.
                                if (item.Dataset.Contains(DicomTags.TreatmentDeliveryType) && item.Dataset.GetElement(DicomTags.TreatmentDeliveryType).GetValueString() == "TREATMENT")
                                {
                                    if (!item.Dataset.Contains(DicomTags.CollimatorDiameter1))
                                    {
                                        legal = false;
                                        string faultInfo_ = "The Dicom File Missing CollimatorDiameter1(300b,1024)!";
                                        faultInfo = faultInfo + (faultInfo.Contains(faultInfo_) ? string.Empty : "\n" + faultInfo_);
                                    }
                                }
                                //TREATMENT&&SETUP都需要
                                if (!item.Dataset.Contains(DicomTags.BeamType))
                                {
                                    legal = false;
                                    string faultInfo_ = "The Dicom File Missing BeamType(300A,00C4)!";
                                    faultInfo = faultInfo + (faultInfo.Contains(faultInfo_) ? string.Empty : "\n" + faultInfo_);
                                }
                                if (!item.Dataset.Contains(DicomTags.FinalCumulativeMetersetWeight))
                                {
                                    legal = false;
                                    string faultInfo_ = "The Dicom File Missing FinalCumulativeMetersetWeight(300a,010e)!";
                                    faultInfo = faultInfo + (faultInfo.Contains(faultInfo_) ? string.Empty : "\n" + faultInfo_);
                                }

                                if (item.Dataset.Contains(DicomTags.TreatmentDeliveryType) && item.Dataset.GetElement(DicomTags.TreatmentDeliveryType).GetValueString() == "TREATMENT")
                                {
                                    // (300B,1015) is required on TREATMENT beams only.
                                    if (!Dicom.OUR.DicomPrivateTag.IsExistPrivateTag(item.Dataset, 0x300B, 0x1015))
                                    {
                                        legal = false;
                                        string faultInfo_ = "The Dicom File Missing IClearance(300B,1015)!";
                                        faultInfo = faultInfo + (faultInfo.Contains(faultInfo_) ? string.Empty : "\n" + faultInfo_);
                                    }
                                }

                                if (item.Dataset.Contains(DicomTags.TreatmentDeliveryType) && item.Dataset.GetElement(DicomTags.TreatmentDeliveryType).GetValueString() == "TREATMENT")
                                {
                                    // A TREATMENT beam with no control points skips all the
                                    // control point checks below without a message.
                                    DcmItemSequence controlpointsequence = (DcmItemSequence)item.Dataset.GetItem(DicomTags.ControlPointSequence);  //read ControlPointSequence
                                    if (controlpointsequence != null && controlpointsequence.SequenceItems.Any())
                                    {

                                        // The first control point must have IsocenterPosition with
                                        // a non-empty value; an absent tag and an empty value give
                                        // the same message.
                                        if (controlpointsequence.SequenceItems[0].Dataset.Contains(DicomTags.IsocenterPosition))
                                        {
                                            if (string.IsNullOrEmpty(controlpointsequence.SequenceItems[0].Dataset.GetElement(DicomTags.IsocenterPosition).GetValueString()))
                                            {
                                                legal = false;
                                                // The beam name is part of the text, so each beam's
                                                // problem is listed separately rather than merged by
                                                // the dedup test.
                                                string faultInfo_ = "The Dicom File Tag[" + item.Dataset.GetElement(DicomTags.BeamName).GetValueString() + "] Missing IsocenterPosition(300A,012C) or IsocenterPosition(300A,012C) is empty!";
                                                faultInfo = faultInfo + (faultInfo.Contains(faultInfo_) ? string.Empty : "\n" + faultInfo_);
                                            }
                                        }
                                        else
                                        {
                                            legal = false;
                                            string faultInfo_ = "The Dicom File Tag[" + item.Dataset.GetElement(DicomTags.BeamName).GetValueString() + "] Missing IsocenterPosition(300A,012C) or IsocenterPosition(300A,012C) is empty!";
                                            faultInfo = faultInfo + (faultInfo.Contains(faultInfo_) ? string.Empty : "\n" + faultInfo_);
                                        }

                                        // The first and second control points must both carry
                                        // GantryAngle; the two failures share one message per
                                        // beam.
                                        if (!controlpointsequence.SequenceItems[0].Dataset.Contains(DicomTags.GantryAngle))
                                        {
                                            legal = false;
                                            string faultInfo_ = "The Dicom File Tag[" + item.Dataset.GetElement(DicomTags.BeamName).GetValueString() + "] Missing GantryAngle(300A,011e) is empty!";
                                            faultInfo = faultInfo + (faultInfo.Contains(faultInfo_) ? string.Empty : "\n" + faultInfo_);
                                        }
                                        // A TREATMENT beam with a single control point lacks the
                                        // second gantry angle too.
                                        if (controlpointsequence.SequenceItems.Count < 2 || !controlpointsequence.SequenceItems[1].Dataset.Contains(DicomTags.GantryAngle))
                                        {
                                            legal = false;
                                            string faultInfo_ = "The Dicom File Tag[" + item.Dataset.GetElement(DicomTags.BeamName).GetValueString() + "] Missing GantryAngle(300A,011e) is empty!";
                                            faultInfo = faultInfo + (faultInfo.Contains(faultInfo_) ? string.Empty : "\n" + faultInfo_);
                                        }
                                        // GantryRotationDirection is checked on the first control
                                        // point only.
                                        if (!controlpointsequence.SequenceItems[0].Dataset.Contains(DicomTags.GantryRotationDirection))
                                        {
                                            legal = false;
                                            string faultInfo_ = "The Dicom File Tag[" + item.Dataset.GetElement(DicomTags.BeamName).GetValueString() + "] Missing GantryRotationDirection(300A,011f) is empty!";
                                            faultInfo = faultInfo + (faultInfo.Contains(faultInfo_) ? string.Empty : "\n" + faultInfo_);
                                        }

                                    }
                                }
                                else
                                {
                                    // For non-TREATMENT beams, including beams with no delivery
                                    // type, the isocenter is required only when the setup device
                                    // is LASER_POINTER.
                                    if (strsetup == "LASER_POINTER")
                                    {
                                        DcmItemSequence controlpointsequence = (DcmItemSequence)item.Dataset.GetItem(DicomTags.ControlPointSequence);  //read ControlPointSequence
                                        if (controlpointsequence != null && controlpointsequence.SequenceItems.Any())
                                        {

                                            if (controlpointsequence.SequenceItems[0].Dataset.Contains(DicomTags.IsocenterPosition))
                                            {
                                                if (string.IsNullOrEmpty(controlpointsequence.SequenceItems[0].Dataset.GetElement(DicomTags.IsocenterPosition).GetValueString()))
                                                {
                                                    legal = false;
                                                    string faultInfo_ = "The Dicom File Tag[" + item.Dataset.GetElement(DicomTags.BeamName).GetValueString() + "] Missing IsocenterPosition(300A,012C) or IsocenterPosition(300A,012C) is empty!";
                                                    faultInfo = faultInfo + (faultInfo.Contains(faultInfo_) ? string.Empty : "\n" + faultInfo_);
                                                }
                                            }
                                            else
                                            {
                                                legal = false;
                                                string faultInfo_ = "The Dicom File Tag[" + item.Dataset.GetElement(DicomTags.BeamName).GetValueString() + "] Missing IsocenterPosition(300A,012C) or IsocenterPosition(300A,012C) is empty!";
                                                faultInfo = faultInfo + (faultInfo.Contains(faultInfo_) ? string.Empty : "\n" + faultInfo_);
                                            }

                                        }
                                    }
                                }
                                if (item.Dataset.Contains(DicomTags.TreatmentDeliveryType) && item.Dataset.GetElement(DicomTags.TreatmentDeliveryType).GetValueString() == "TREATMENT")
                                {
                                    if (strsetup == "DISTANCE_METER")
                                    {
                                        // HasPatientFameOrigin looks at the whole dataset, so with
                                        // DISTANCE_METER one result applies to every TREATMENT
                                        // beam; only the beam name in the message differs.
                                        if (!HasPatientFameOrigin(dataset))
                                        {
                                            legal = false;
                                            string faultInfo_ = "The Dicom File Tag[" + item.Dataset.GetElement(DicomTags.BeamName).GetValueString() + "] Missing PatientFameOrigin(300B,1080) or PatientFameOrigin(300B,0180) is empty!";
                                            faultInfo = faultInfo + (faultInfo.Contains(faultInfo_) ? string.Empty : "\n" + faultInfo_);
                                        }
                                    }
                                }
                            }

                            #endregion
                        }
                        else
                        {
                            // A BeamSequence that is present but empty is a fault of its own.
                            legal = false;
                            string faultInfo_ = "BeamSequence count is Zero!";
                            faultInfo = faultInfo + (faultInfo.Contains(faultInfo_) ? string.Empty : "\n" + faultInfo_);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception message is appended without the dedup test, so repeated calls can
                // list it more than once.
                legal = false;
                faultInfo = faultInfo + "\n" + ex.Message;
            }

            return legal;
        }

        /// <summary>
        /// Beam and Cp Check
        /// </summary>
        /// <param name="dataset"></param>
        /// <param name="warningInfo"></param>
        /// <returns></returns>
        private bool BeamDataValidationCheck(DcmDataset dataset, ref string warningInfo)
        {
            // Checks the approval, radiation type and delivery type of every beam. For beams whose
            // RadiationSourceType is ConformalCo60 or FocusedCo60, it also runs the matching
            // control point check and the dose check. Messages go to warningInfo, and the first
            // one is added without a leading newline when warningInfo is empty or whitespace. An
            // exception anywhere ends the whole check: its message is appended and false is
            // returned, so later beams go unchecked.
            bool legal = true;

            try
            {
                #region 检查批准状态
                // GetElement is called without Contains, so a plan with no ApprovalStatus throws
                // and the catch returns false with the exception's message as a warning.
                string approval = dataset.GetElement(DicomTags.ApprovalStatus).GetValueString();
                // Only the exact string APPROVED passes.
                if (approval != "APPROVED")
                {
                    legal = false;
                    string approvedInfo = LanguageHelper.Instance.Text("approveds");
                    warningInfo = warningInfo + (string.IsNullOrWhiteSpace(warningInfo) ? approvedInfo : "\n" + approvedInfo);
                }
                #endregion

                // If GetItem returns null here, the loop below throws and the catch reports the
                // exception text.
                DcmItemSequence beamSequence = (DcmItemSequence)dataset.GetItem(DicomTags.BeamSequence);    //read BeamSequence

                #region Check Beam Tag in dicom file        
                foreach (DcmItemSequenceItem item in beamSequence.SequenceItems)
                {
                    //获取当前射野射线类型
                    string radiationType = item.Dataset.GetElement(DicomTags.RadiationType).GetValueString();
                    // Every beam, SETUP beams included, must be PHOTON.
                    if (radiationType != "PHOTON")
                    {
                        legal = false;
                        string radiationTypeInfo = LanguageHelper.Instance.Text("RadiationType") + radiationType + LanguageHelper.Instance.Text("shallbePHOTON");
                        warningInfo = warningInfo + (string.IsNullOrWhiteSpace(warningInfo) ? radiationTypeInfo : "\n" + radiationTypeInfo);
                    }

                    string treatmentDeliveryType = item.Dataset.GetElement(DicomTags.TreatmentDeliveryType).GetValueString();
                    // The enum names are the accepted spellings; matching is exact and
                    // case-sensitive.
                    string[] deliveryTypes = Enum.GetNames(typeof(DeliveryType));
                    bool isMatch = false;
                    foreach (string val in deliveryTypes)
                    {
                        if (val == treatmentDeliveryType)
                        {
                            isMatch = true;
                            break;
                        }
                    }

                    // This overrides the name match so that only TREATMENT and SETUP pass; for
                    // example, VERIFICATION matches an enum name above but is rejected here.
                    if (!(treatmentDeliveryType == DeliveryType.TREATMENT.ToString() || treatmentDeliveryType == DeliveryType.SETUP.ToString()))
                    {
                        isMatch = false;
                    }

                    if (!isMatch)
                    {
                        legal = false;
                        string deliveryTypeInfo = LanguageHelper.Instance.Text("TreatmentDeliveryType") + (string.IsNullOrWhiteSpace(treatmentDeliveryType) ? "null" : treatmentDeliveryType) + ".It shall be one of TREATMENT/SETUP.";
                        warningInfo = warningInfo + (string.IsNullOrWhiteSpace(warningInfo) ? deliveryTypeInfo : "\n" + deliveryTypeInfo);
                    }

                    //箱头射线类型为Co60时，才做加载信息的检查
                    if (item.Dataset.Contains(DicomTags.RadiationSourceType))
                    {
                        // Beams without RadiationSourceType, or with any other value, get no
                        // control point or dose checks.
                        string radiationSourceType = item.Dataset.GetElement(DicomTags.RadiationSourceType).GetValueString();
                        // ConformalCo60 is compared as a literal and FocusedCo60 through the enum
                        // name; both compares are case-sensitive.
                        if (radiationSourceType == "ConformalCo60")
                        {
                            // The control point check and the dose check both run even if the
                            // first fails, so all of a beam's problems are reported. The beam's
                            // BeamNumber is parsed to an int to find its entry in the
                            // ReferencedBeamSequence.
                            if (!CpDataValidationCheck(item.Dataset, ref warningInfo))
                            {
                                legal = false;
                            }

                            //Dose检查
                            if (!CheckDoseValue(dataset, ref warningInfo, BeamEnergyTypeEnum.ConformalCo60, int.Parse(item.Dataset.GetElement(DicomTags.BeamNumber).GetValueString())))
                            {
                                legal = false;
                            }
                        }
                        else if (radiationSourceType == BeamEnergyTypeEnum.FocusedCo60.ToString())
                        {
                            if (!CpDataValidationCheckForGamma(item.Dataset, ref warningInfo))
                            {
                                legal = false;
                            }

                            //Dose检查
                            if (!CheckDoseValue(dataset, ref warningInfo, BeamEnergyTypeEnum.FocusedCo60, int.Parse(item.Dataset.GetElement(DicomTags.BeamNumber).GetValueString())))
                            {
                                legal = false;
                            }
                        }
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                legal = false;
                warningInfo = warningInfo + (string.IsNullOrWhiteSpace(warningInfo) ? ex.Message : "\n" + ex.Message);
            }

            return legal;
        }

        /// <summary>
        /// Check the Dose of the referenced beam numbered beamNumber, with the limits of its type beamtype.
        /// </summary>
        /// <param name="dcmDataset"></param>
        /// <param name="warningInfo"></param>
        /// <param name="beamtype"></param>
        /// <param name="beamNumber"></param>
        /// <returns></returns>
        private bool CheckDoseValue(DcmDataset dcmDataset, ref string warningInfo, BeamEnergyTypeEnum beamtype, int beamNumber)
        {
            // Searches the first fraction group's ReferencedBeamSequence for items whose
            // ReferencedBeamNumber equals beamNumber, and range-checks their BeamMeterset with
            // inclusive bounds. For ConformalCo60, the meterset rounded up to one decimal must lie
            // within DoseMin to DoseMax. For FocusedCo60, the raw meterset times 60 must lie
            // within GammaDoseMin to GammaDoseMax. An empty FractionGroupSequence throws on
            // SequenceItems[0], and the caller's catch reports it.
            bool legal = true;

            DcmItemSequence fractionGroupSequence = (DcmItemSequence)dcmDataset.GetItem(DicomTags.FractionGroupSequence);  //read FractionGroupSequence
            DcmItemSequence referencedBeamSequence = (DcmItemSequence)fractionGroupSequence.SequenceItems[0].Dataset.GetItem(DicomTags.ReferencedBeamSequence);  //read ReferencedBeamSequence
            if (referencedBeamSequence != null)
            {
                foreach (DcmItemSequenceItem referencedBeamItem in referencedBeamSequence.SequenceItems)
                {
                    int beamNo = int.Parse(referencedBeamItem.Dataset.GetElement(DicomTags.ReferencedBeamNumber).GetValueString());
                    // Rounds up to one decimal: 123.41 becomes ceiling(1234.1) / 10 = 123.5. This
                    // rounded value is also what both messages print.
                    double beammeterset = Math.Ceiling(double.Parse(referencedBeamItem.Dataset.GetElement(DicomTags.BeamMeterset).GetValueString()) * 10) / 10;
                    // Unrounded value used for the FocusedCo60 test, so a meterset of 2.5 is
                    // checked as 150 against the gamma range.
                    double temp_beammeterset = double.Parse(referencedBeamItem.Dataset.GetElement(DicomTags.BeamMeterset).GetValueString());
                    if (beamtype == BeamEnergyTypeEnum.ConformalCo60 && beamNo == beamNumber)
                    {
                        if ((beammeterset < RangeOfTreatmentParameters.Instance.TreatmentParamThresholdValue.DoseMin || beammeterset > RangeOfTreatmentParameters.Instance.TreatmentParamThresholdValue.DoseMax))
                        {
                            string doseInfo = "Beam Number: " + beamNo.ToString() + "; Beam Meterset: " + beammeterset.ToString() + ".Beam Meterset shall be in (0~5000).";
                            warningInfo = warningInfo + (string.IsNullOrWhiteSpace(warningInfo) ? doseInfo : "\n" + doseInfo);
                            legal = false;
                        }
                    }
                    else if (beamtype == BeamEnergyTypeEnum.FocusedCo60 && beamNo == beamNumber)
                    {
                        if ((temp_beammeterset * 60 < RangeOfTreatmentParameters.Instance.TreatmentParamThresholdValue.GammaDoseMin || temp_beammeterset * 60 > RangeOfTreatmentParameters.Instance.TreatmentParamThresholdValue.GammaDoseMax))
                        {
                            string doseInfo = "Beam Number: " + beamNo.ToString() + "; Beam Meterset: " + beammeterset.ToString() + ".Beam Meterset shall be in (0~6500).";
                            warningInfo = warningInfo + (string.IsNullOrWhiteSpace(warningInfo) ? doseInfo : "\n" + doseInfo);
                            legal = false;
                        }
                    }
                }
            }

            return legal;
        }

        private bool CpDataValidationCheck(DcmDataset dataset, ref string warningInfo)
        {
            // For a ConformalCo60 beam, walks every control point. The point with
            // ControlPointIndex 0 must have a NominalBeamEnergy not above 6, and each point's
            // leaf, gantry and couch values must lie in the loaded ranges. Collision detection
            // runs only when every earlier test in this method passed. With no
            // ControlPointSequence the result is true.
            bool legal = true;

            string beamName = dataset.GetElement(DicomTags.BeamName).GetValueString();      //read BeamName
            DcmItemSequence controlPointSequence = (DcmItemSequence)dataset.GetItem(DicomTags.ControlPointSequence);  //read ControlPointSequence
            if (controlPointSequence != null)
            {
                #region 获取箱头能量
                foreach (DcmItemSequenceItem cpItem in controlPointSequence.SequenceItems)
                {
                    int cpIndex = int.Parse(cpItem.Dataset.GetElement(DicomTags.ControlPointIndex).GetValueString());      //read ControlPointIndex
                    if (cpIndex == 0)
                    {
                        double beamEnergy = double.Parse(cpItem.Dataset.GetElement(DicomTags.NominalBeamEnergy).GetValueString());      //read NominalBeamEnergy
                        // Only energies above 6 by more than 0.000001 fail: 6.0 and 4 pass, while
                        // 6.5 fails.
                        if (beamEnergy - 6 > 0.000001)
                        {
                            legal = false;
                            string beamEnergyInfo = LanguageHelper.Instance.Text("NominalBeamEnergy") + beamEnergy.ToString() + LanguageHelper.Instance.Text("shallbe6");
                            warningInfo = warningInfo + (string.IsNullOrWhiteSpace(warningInfo) ? beamEnergyInfo : "\n" + beamEnergyInfo);
                        }
                    }

                    // All three checks run for each point, and each adds its own messages.
                    if (!CheckMLCXValue(cpItem.Dataset, beamName, ref warningInfo))
                    {
                        legal = false;
                    }
                    if (!CheckGantryAngleValue(cpItem.Dataset, beamName, ref warningInfo))
                    {
                        legal = false;
                    }
                    if (!CheckCouchPositionValue(cpItem.Dataset, beamName, ref warningInfo))
                    {
                        legal = false;
                    }
                }
                //在下面的循环前经过判断Beam合法性，MLCX数据都是合法的。
                if (legal)
                {
                    // Assigning the result is enough here, since legal is already true at this
                    // point.
                    legal = MLCCollisionDetection(controlPointSequence, ref warningInfo);
                }
                #endregion
            }


            return legal;
        }

        private bool CpDataValidationCheckForGamma(DcmDataset dataset, ref string warningInfo)
        {
            // Same walk as CpDataValidationCheck for a FocusedCo60 beam, without the leaf range
            // and collision checks: energy on control point 0, then gantry and couch on every
            // point.
            bool legal = true;

            string beamName = dataset.GetElement(DicomTags.BeamName).GetValueString();      //read BeamName
            DcmItemSequence controlPointSequence = (DcmItemSequence)dataset.GetItem(DicomTags.ControlPointSequence);  //read ControlPointSequence
            if (controlPointSequence != null)
            {
                #region 获取箱头能量
                foreach (DcmItemSequenceItem cpItem in controlPointSequence.SequenceItems)
                {
                    int cpIndex = int.Parse(cpItem.Dataset.GetElement(DicomTags.ControlPointIndex).GetValueString());      //read ControlPointIndex
                    if (cpIndex == 0)
                    {
                        double beamEnergy = double.Parse(cpItem.Dataset.GetElement(DicomTags.NominalBeamEnergy).GetValueString());      //read NominalBeamEnergy
                        if (beamEnergy - 6 > 0.000001)
                        {
                            legal = false;
                            string beamEnergyInfo = LanguageHelper.Instance.Text("NominalBeamEnergy") + beamEnergy.ToString() + LanguageHelper.Instance.Text("shallbe6");
                            warningInfo = warningInfo + (string.IsNullOrWhiteSpace(warningInfo) ? beamEnergyInfo : "\n" + beamEnergyInfo);
                        }
                    }

                    if (!CheckGantryAngleValue(cpItem.Dataset, beamName, ref warningInfo))
                    {
                        legal = false;
                    }
                    if (!CheckCouchPositionValue(cpItem.Dataset, beamName, ref warningInfo))
                    {
                        legal = false;
                    }
                }
                #endregion
            }


            return legal;
        }

        private bool CheckGantryAngleValue(DcmDataset cpItem, string beamName, ref string warningInfo)
        {
            // Range-checks GantryAngle when it is present; a point without it passes. A negative
            // angle is raised by 360 before the test, so -90 is checked as 270, and the bounds
            // GantryAngleMin and GantryAngleMax are inclusive. A non-numeric value throws from
            // double.Parse.
            bool legal = true;

            if (cpItem.Contains(DicomTags.GantryAngle))
            {
                double gantryAngle = double.Parse(cpItem.GetElement(DicomTags.GantryAngle).GetValueString());            //read GantryAngle
                if (gantryAngle < 0)
                {
                    // Only one turn is added: -400 becomes -40, which still fails any non-negative
                    // minimum.
                    gantryAngle += 360;
                }

                if (gantryAngle < RangeOfTreatmentParameters.Instance.TreatmentParamThresholdValue.GantryAngleMin || gantryAngle > RangeOfTreatmentParameters.Instance.TreatmentParamThresholdValue.GantryAngleMax)
                {
                    legal = false;
                    // ControlPointIndex is read only to build the message, and the message prints
                    // the adjusted angle, so -90 appears as 270.
                    int cpIndex = int.Parse(cpItem.GetElement(DicomTags.ControlPointIndex).GetValueString());      //read ControlPointIndex
                    string angleInfo = "Beam Name: " + beamName + "; Cp Index: " + cpIndex + "; Gantry Angle: " + gantryAngle + ".It shall be in (0~360).";
                    warningInfo = warningInfo + (string.IsNullOrWhiteSpace(warningInfo) ? angleInfo : "\n" + angleInfo);
                }
            }
            return legal;
        }

        private bool CheckCouchPositionValue(DcmDataset cpItem, string beamName, ref string warningInfo)
        {
            // Range-checks whichever of the three table top positions are present, each after
            // dividing by 10, since DICOM stores these in millimetres. Example: -1500 is checked
            // as -150 against CouchVerticalMin and CouchVerticalMax. A value that fails
            // float.TryParse becomes 0 and is checked as 0. ControlPointIndex is parsed up front
            // for the messages, so a point without it throws even when every position is in range.
            bool legal = true;

            string tableTopVerticalPosition = string.Empty;
            string tableTopLongitudinalPosition = string.Empty;
            string tableTopLateralPosition = string.Empty;
            float tableTopVerticalPosition_value;
            float tableTopLongitudinalPosition_value;
            float tableTopLateralPosition_value;
            int cpIndex = int.Parse(cpItem.GetElement(DicomTags.ControlPointIndex).GetValueString());

            if (cpItem.Contains(DicomTags.TableTopVerticalPosition))
            {
                tableTopVerticalPosition = cpItem.GetElement(DicomTags.TableTopVerticalPosition).GetValueString();
                float.TryParse(tableTopVerticalPosition, out tableTopVerticalPosition_value);
                tableTopVerticalPosition_value /= 10;

                if (tableTopVerticalPosition_value < RangeOfTreatmentParameters.Instance.TreatmentParamThresholdValue.CouchVerticalMin || tableTopVerticalPosition_value > RangeOfTreatmentParameters.Instance.TreatmentParamThresholdValue.CouchVerticalMax)
                {
                    legal = false;
                    string TableTopVerticalPositionInfo = "Beam Name: " + beamName + "; Control Point Index: " + cpIndex + "; TableTopVerticalPosition: "
                       + tableTopVerticalPosition_value + ".The TableTopVerticalPosition shall be in (" + RangeOfTreatmentParameters.Instance.TreatmentParamThresholdValue.CouchVerticalMin + '~' + RangeOfTreatmentParameters.Instance.TreatmentParamThresholdValue.CouchVerticalMax + ").";
                    warningInfo = warningInfo + (string.IsNullOrWhiteSpace(warningInfo) ? TableTopVerticalPositionInfo : "\n" + TableTopVerticalPositionInfo);
                }
            }
            if (cpItem.Contains(DicomTags.TableTopLongitudinalPosition))
            {
                tableTopLongitudinalPosition = cpItem.GetElement(DicomTags.TableTopLongitudinalPosition).GetValueString();
                float.TryParse(tableTopLongitudinalPosition, out tableTopLongitudinalPosition_value);
                tableTopLongitudinalPosition_value /= 10;

                if (tableTopLongitudinalPosition_value < RangeOfTreatmentParameters.Instance.TreatmentParamThresholdValue.CouchLongitudinalMin || tableTopLongitudinalPosition_value > RangeOfTreatmentParameters.Instance.TreatmentParamThresholdValue.CouchLongitudinalMax)
                {
                    legal = false;
                    string TableTopLongitudinalPositionInfo = "Beam Name: " + beamName + "; Control Point Index: " + cpIndex + "; TableTopLongitudinalPosition: "
                       + tableTopLongitudinalPosition_value + ".The TableTopLongitudinalPosition shall be in (" + RangeOfTreatmentParameters.Instance.TreatmentParamThresholdValue.CouchLongitudinalMin + '~' + RangeOfTreatmentParameters.Instance.TreatmentParamThresholdValue.CouchLongitudinalMax + ").";
                    warningInfo = warningInfo + (string.IsNullOrWhiteSpace(warningInfo) ? TableTopLongitudinalPositionInfo : "\n" + TableTopLongitudinalPositionInfo);
                }
            }
            if (cpItem.Contains(DicomTags.TableTopLateralPosition))
            {
                tableTopLateralPosition = cpItem.GetElement(DicomTags.TableTopLateralPosition).GetValueString();
                float.TryParse(tableTopLateralPosition, out tableTopLateralPosition_value);
                tableTopLateralPosition_value /= 10;

                if (tableTopLateralPosition_value < RangeOfTreatmentParameters.Instance.TreatmentParamThresholdValue.CouchLateralMin || tableTopLateralPosition_value > RangeOfTreatmentParameters.Instance.TreatmentParamThresholdValue.CouchLateralMax)
                {
                    legal = false;
                    string TableTopLateralPositionInfo = "Beam Name: " + beamName + "; Control Point Index: " + cpIndex + "; TableTopLateralPosition: " + tableTopLateralPosition_value + ".The TableTopLateralPosition shall be in (" + RangeOfTreatmentParameters.Instance.TreatmentParamThresholdValue.CouchLateralMin + '~' + RangeOfTreatmentParameters.Instance.TreatmentParamThresholdValue.CouchLateralMax + ").";
                    warningInfo = warningInfo + (string.IsNullOrWhiteSpace(warningInfo) ? TableTopLateralPositionInfo : "\n" + TableTopLateralPositionInfo);
                }
            }

            return legal;
        }

        private bool CheckMLCXValue(DcmDataset cpItem, string beamName, ref string warningInfo)
        {
            // For each MLCX device in the point, splits LeafJawPositions on the DICOM backslash
            // separator. When there are exactly 120 values, it checks each after dividing by 10:
            // indices 0 to 59 against the MLCX1 range and 60 to 119 against MLCX2, reported as
            // leaf numbers 1 to 120. Any other count only adds a warning and leaves the result
            // true. Unparseable values become 0 before scaling.
            bool legal = true;

            if (cpItem.Contains(DicomTags.BeamLimitingDevicePositionSequence))
            {
                DcmItemSequence beamLimitingDevicePositionSequence = (DcmItemSequence)cpItem.GetItem(DicomTags.BeamLimitingDevicePositionSequence);    //read BeamLimitingDevicePositionSequence
                foreach (DcmItemSequenceItem deviceItem in beamLimitingDevicePositionSequence.SequenceItems)
                {

                    if (deviceItem.Dataset.GetElement(DicomTags.RTBeamLimitingDeviceType).GetValueString() == "MLCX")     //read RTBeamLimitingDeviceType
                    {
                        // Parsed only inside the MLCX branch, so it is read just for the messages
                        // built here.
                        int cpIndex = int.Parse(cpItem.GetElement(DicomTags.ControlPointIndex).GetValueString());      //read ControlPointIndex
                        string leafJawPositions = deviceItem.Dataset.GetElement(DicomTags.LeafJawPositions).GetValueString();             //read LeafJawPositions
                        string[] leafJawPositionArray = leafJawPositions.Split('\\');
                        if (leafJawPositionArray.Length == 120)
                        {
                            for (int i = 0; i < leafJawPositionArray.Length; i++)
                            {
                                float mlcxPosition;
                                float.TryParse(leafJawPositionArray[i], out mlcxPosition);
                                mlcxPosition /= 10;

                                // Example: index 59 is leaf 60 in the first bank, and index 60 is
                                // leaf 61 in the second.
                                if (i < 60)
                                {
                                    if (mlcxPosition < RangeOfTreatmentParameters.Instance.TreatmentParamThresholdValue.MLCX1PositionMin || mlcxPosition > RangeOfTreatmentParameters.Instance.TreatmentParamThresholdValue.MLCX1PositionMax)
                                    {
                                        legal = false;
                                        string MLCXPositionInfo = "Beam Name: " + beamName + "; Cp Index: " + cpIndex + "; Leaf Number: " + (i + 1) + "; Leaf Position: " + mlcxPosition + ".It shall be in (-20~8).";
                                        warningInfo = warningInfo + (string.IsNullOrWhiteSpace(warningInfo) ? MLCXPositionInfo : "\n" + MLCXPositionInfo);
                                    }
                                }
                                else
                                {
                                    if (mlcxPosition < RangeOfTreatmentParameters.Instance.TreatmentParamThresholdValue.MLCX2PositionMin || mlcxPosition > RangeOfTreatmentParameters.Instance.TreatmentParamThresholdValue.MLCX2PositionMax)
                                    {
                                        legal = false;
                                        string MLCXPositionInfo = "Beam Name: " + beamName + "; Cp Index: " + cpIndex + "; Leaf Number: " + (i + 1) + "; Leaf Position: " + mlcxPosition + ".It shall be in (-8~20).";
                                        warningInfo = warningInfo + (string.IsNullOrWhiteSpace(warningInfo) ? MLCXPositionInfo : "\n" + MLCXPositionInfo);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // legal is not changed on this branch.
                            string MLCXPositionInfo = "Beam Name: " + beamName + "; Cp Index: " + cpIndex + "; Leaf Count: " + leafJawPositionArray.Length + "; It shell be 120";//原因是医院MLC的都是120
                            warningInfo = warningInfo + (string.IsNullOrWhiteSpace(warningInfo) ? MLCXPositionInfo : "\n" + MLCXPositionInfo);
                        }
                    }
                }
            }

            return legal;
        }

        private bool MLCCollisionDetection(DcmItemSequence cpSequence, ref string warningInfo)
        {
            // For each index i from 0 to the point count minus 1, takes the control point whose
            // ControlPointIndex string equals i. It then splits each MLCX LeafJawPositions into
            // halves and compares leaf j with leaf j plus half, flagging a pair where the first
            // value exceeds the second; equal values pass. Example with 120 values: j 0 pairs with
            // 60, and -5 against -10 is flagged with positions -0.5 and -1 and leaf indices 0 and
            // 60.
            bool legal = true;

            List<DcmItemSequenceItem> cpList = cpSequence.SequenceItems.ToList();
            string[] leafJawPositionArray = null;
            string leafJawPositions = "";
            string up = "";
            string down = "";
            for (int i = 0; i < cpList.Count; i++)
            {
                // Points are taken by their ControlPointIndex value, not by their order in the
                // sequence. If no point has index i, Find returns null and reading Dataset throws,
                // which surfaces through BeamDataValidationCheck's catch.
                DcmDataset cpset = cpList.Find(cp => cp.Dataset.GetElement(DicomTags.ControlPointIndex).GetValueString() == i.ToString()).Dataset;
                DcmItemSequence beamLimitingDevicePositionSequence = (DcmItemSequence)cpset.GetItem(DicomTags.BeamLimitingDevicePositionSequence);    //read BeamLimitingDevicePositionSequence
                if (beamLimitingDevicePositionSequence != null)
                {
                    foreach (DcmItemSequenceItem deviceItem in beamLimitingDevicePositionSequence.SequenceItems)
                    {
                        if (deviceItem.Dataset.GetElement(DicomTags.RTBeamLimitingDeviceType).GetValueString() == "MLCX")     //read RTBeamLimitingDeviceType
                        {
                            leafJawPositions = deviceItem.Dataset.GetElement(DicomTags.LeafJawPositions).GetValueString();             //read LeafJawPositions
                            leafJawPositionArray = leafJawPositions.Split('\\');
                            // Integer division splits the values into halves; with an odd count
                            // such as 121 the last value is never compared.
                            for (int j = 0; j < leafJawPositionArray.Length / 2; j++)
                            {
                                up = leafJawPositionArray[j];
                                down = leafJawPositionArray[j + leafJawPositionArray.Length / 2];
                                float upValue, downValue;
                                // Unparseable values become 0, so an empty entry is compared as 0.
                                float.TryParse(up, out upValue);
                                float.TryParse(down, out downValue);
                                if (upValue > downValue)
                                {
                                    legal = false;
                                    string MLCXPositionInfo = string.Format("MLC碰撞检测:控制点{0}中的叶片{1}(位置：{2})和叶片{3}(位置：{4})有碰撞的可能性,请检查病案！", i, j, upValue / 10, j + leafJawPositionArray.Length / 2, downValue / 10);
                                    warningInfo = warningInfo + (string.IsNullOrWhiteSpace(warningInfo) ? MLCXPositionInfo : "\n" + MLCXPositionInfo);
                                }
                            }
                        }
                    }
                }
            }
            return legal;

        }

        /// <summary>
        /// The member names are compared with TreatmentDeliveryType strings through Enum.GetNames
        /// and ToString, so renaming a member changes which files pass. BeamDataValidationCheck
        /// accepts only TREATMENT and SETUP.
        /// </summary>
        public enum DeliveryType : Byte
        {
            /// <summary>
            /// 0 is Treatment
            /// </summary>
            TREATMENT,
            /// <summary>
            /// 1 is Satup
            /// </summary>
            SETUP,
            OPEN_PORTFILM,
            TRMT_PORTFILM,
            CONTINUATION,
            IMAGE_BEAM,
            VERIFICATION,
        }

        /// <summary>
        /// Used as a selector in CheckDoseValue, and for FocusedCo60 as the spelling compared with
        /// RadiationSourceType; the numeric values are not read by this code.
        /// </summary>
        public enum BeamEnergyTypeEnum : int
        {
            FocusedCo60 = 1,
            ConformalCo60 = 2,
        }
        #endregion
    }
}
