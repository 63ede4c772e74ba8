/*
 * Loads a DICOM treatment record and rebuilds its treatment session beam sequence from plan
 * settings and a table of actual delivery values, then hands the result to WriteDicomHelper. The
 * constructor loads the file and keeps its path so ReSetDcmDataset can reload an unedited copy.
 * CreateNewReordList reloads first, so every call starts from the file on disk rather than from
 * earlier in-memory edits. Table top positions come either from DCMtoTPS followed by TPS2IEC,
 * which return their result through the public Latitude, Longitude and Vertical fields, or from
 * Dicom2IEC plus a compensation rotation, chosen by the head frame setting.
 */
using Dicom;
using Dicom.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;


namespace TORVORO.OIS
{
    public class DealRecordLinacNewDataHelper
    {
        /// <summary>
        /// Working dataset; ReSetDcmDataset replaces it, and CreateNewReordList edits it in place
        /// before writing it out.
        /// </summary>
        private DcmDataset dataset;
        private DcmDataset filemetainfo;
        /// <summary>
        /// Used for TreatmentVolume lookups in GetRecordBeamMessage and passed to the writer;
        /// CreateNewReordList takes its beams from its own config argument instead.
        /// </summary>
        private DicomDataSetConfig _planConfig;
        private string _filepath;
        /// <summary>
        /// Latitude, Longitude and Vertical are outputs of TPS2IEC, overwritten on each call and
        /// read straight after it when filling table top positions.
        /// </summary>
        public double Latitude;
        public double Longitude;
        public double Vertical;
        public IList<string> msglist = new List<string>();

        public DealRecordLinacNewDataHelper(string filepath, DicomDataSetConfig planConfig)
        {
            DicomFileFormat SourceDicomFileFormat = new DicomFileFormat();
            // The same load call appears in ReSetDcmDataset; keep the two in step so a reload
            // reads the file the same way.
            SourceDicomFileFormat.Load(filepath, null, DicomReadOptions.UseDictionaryForExplicitUN | DicomReadOptions.AllowSeekingForContext | DicomReadOptions.ForcePrivateCreatorToLO, false, true);
            dataset = SourceDicomFileFormat.Dataset;
            filemetainfo = SourceDicomFileFormat.FileMetaInfo;
            _planConfig = planConfig;
            _filepath = filepath;
        }

        /// <summary>
        /// Throws away any unsaved changes to dataset and file meta info by re-reading _filepath;
        /// the plan config is left as it is.
        /// </summary>
        public void ReSetDcmDataset()
        {
            DicomFileFormat SourceDicomFileFormat = new DicomFileFormat();
            SourceDicomFileFormat.Load(_filepath, null, DicomReadOptions.UseDictionaryForExplicitUN | DicomReadOptions.AllowSeekingForContext | DicomReadOptions.ForcePrivateCreatorToLO, false, true);
            dataset = SourceDicomFileFormat.Dataset;
            filemetainfo = SourceDicomFileFormat.FileMetaInfo;
        }

        /// <summary>
        /// 获得治疗次记录Dicom文件中治疗总跳数、机架和剂量率;
        /// </summary>
        /// <param name="beamName"></param>
        public string GetRecordBeamMessage(string beamName)
        {
            // Stays empty if no session beam has this name, so callers get "" rather than an
            // exception in that case.
            string message = "";
            DcmItemSequence sessionBeamSequence = (DcmItemSequence)dataset.GetItem(DicomTags.TreatmentSessionBeamSequence);
            foreach (DcmItemSequenceItem seqitem in sessionBeamSequence.SequenceItems)
            {
                // The first beam whose name matches wins because of the break below.
                if (seqitem.Dataset.GetElement(DicomTags.BeamName).GetValueString() == beamName)
                {
                    DcmItemSequence controlPointDeliverySequence = (DcmItemSequence)seqitem.Dataset.GetItem(DicomTags.ControlPointDeliverySequence);
                    // Only the last control point is read; its DeliveredMeterset is taken as the
                    // beam's delivered total.
                    DcmDataset data = controlPointDeliverySequence.SequenceItems[controlPointDeliverySequence.SequenceItems.Count - 1].Dataset;
                    string Dosage = data.GetElement(DicomTags.DeliveredMeterset).GetValueString();
                    string GantryAngle = data.GetElement(DicomTags.GantryAngle).GetValueString();
                    // Delivered meterset as a percentage of the planned TreatmentVolume, e.g. 50
                    // delivered of 200 planned gives 50 / 2 = 25, so the result is
                    // "50|<gantry>|25". Throws if the plan has no beam of this name.
                    string DoseRateSet = (Convert.ToDouble(Dosage) / (_planConfig.beamPlanLinacSequence.FirstOrDefault(o => o.BeamName == beamName).TreatmentVolume / 100.0)).ToString();
                    message = Dosage + "|" + GantryAngle + "|" + DoseRateSet;
                    break;
                }
            }
            return message;
        }

        /// <summary>
        /// The index counts only TREATMENT beams, in config order; an index past their count throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public BeamPlanLinac GetPlanBeamInfo(int index)
        {
            return _planConfig.beamPlanLinacSequence.Where(o => o.TreatmentDeliveryType == "TREATMENT").ToList()[index];
        }

        /// <summary>
        /// 创建新的治疗记录list;
        /// </summary>
        /// <param name="dicomDataSetConfig"></param>
        /// <param name="dataTable"></param>
        /// <param name="currentFractionNumber"></param>
        public void CreateNewReordList(DicomDataSetConfig dicomDataSetConfig, DataTable dataTable, string currentFractionNumber)
        {
            List<DcmItemSequenceItem> BeamSequence = new List<DcmItemSequenceItem>();
            // Reloading first keeps edits from a previous call from piling up; a fresh SOP
            // Instance UID follows so the written record is a new instance.
            ReSetDcmDataset();
            DicomUID SopInstanceUID = DicomUID.Generate();
            dataset.SetString(DicomTags.SOPInstanceUID, SopInstanceUID.UID);
            DcmItemSequence sessionBeamSequence = (DcmItemSequence)(dataset.GetItem(DicomTags.TreatmentSessionBeamSequence));

            // The last beam already in the record decides where rebuilding starts.
            DcmDataset lastBeamDataset = sessionBeamSequence.SequenceItems[sessionBeamSequence.SequenceItems.Count - 1].Dataset;
            DcmItemSequence lastBeamControlPoints = (DcmItemSequence)(lastBeamDataset.GetItem(DicomTags.ControlPointDeliverySequence));

            DcmDataset data = lastBeamControlPoints.SequenceItems[lastBeamControlPoints.SequenceItems.Count - 1].Dataset;
            double Dosage = Convert.ToDouble(data.GetElement(DicomTags.DeliveredMeterset).GetValueString());


            int skipIndex = 0;
            // Exact double comparison of the last delivered meterset with the planned volume of
            // the TREATMENT beam at the same position. If they are equal the beam is complete: it
            // is kept and work starts at the next beam. Otherwise it is rebuilt. Example: 3
            // recorded beams, last delivered 100, plan volume 100 gives skipIndex 3; delivered 60
            // gives skipIndex 2.
            if (Dosage == GetPlanBeamInfo(sessionBeamSequence.SequenceItems.Count - 1).TreatmentVolume)
            {
                DcmItemSequenceItem lastTreatmentRecord = new DcmItemSequenceItem() { Dataset = lastBeamDataset };
                BeamSequence.Add(lastTreatmentRecord);
                skipIndex = sessionBeamSequence.SequenceItems.Count;
            }
            else
            {
                skipIndex = sessionBeamSequence.SequenceItems.Count - 1;
            }

            // Advanced one second per control point across all beams, so every control point gets
            // its own date and time stamp.
            DateTime nowdatetime = DateTime.Now;
            for (int i = skipIndex; i < dicomDataSetConfig.beamPlanLinacSequence.Where(o => o.TreatmentDeliveryType == "TREATMENT").Count(); i++)
            {
                BeamPlanLinac planbeaminfo = dicomDataSetConfig.beamPlanLinacSequence.Where(o => o.TreatmentDeliveryType == "TREATMENT").ToList()[i];
                // The row's Percent, Dosage, Interlock, PointIndex and Angle columns drive
                // everything built for this beam.
                DataRow dr = CommonHelper.GetBeamDataRow(planbeaminfo.BeamName, "Actual", dataTable);

                // A beam marked exactly "0%" gets no session item at all; this is a plain string
                // compare.
                if (dr["Percent"].ToString() == "0%")
                {
                    continue;
                }
                // Primary fluence mode sequence with one item whose FluenceMode is STANDARD.
                DcmItemSequence FluenceModeSequence = new DcmItemSequence(DicomTags.PrimaryFluenceModeSequence);

                DcmDataset FluenceModeDataset = new DcmDataset();
                
                if (FluenceModeDataset.AddElement(DicomTags.FluenceMode, DicomVR.CS))
                {
                    FluenceModeDataset.GetCS(DicomTags.FluenceMode).SetValues("STANDARD".Split(','));
                }

                DcmItemSequenceItem fluenceItem = new DcmItemSequenceItem();
                fluenceItem.Dataset = FluenceModeDataset;
                FluenceModeSequence.AddSequenceItem(fluenceItem);

                DcmDataset FluenceModedata = new DcmDataset();
                FluenceModedata.AddItem(FluenceModeSequence);

                FluenceModedata.AddElementWithValue(DicomTags.SourceAxisDistance, planbeaminfo.SourceAxisDistance);
                FluenceModedata.AddElementWithValue(DicomTags.BeamName, planbeaminfo.BeamName);
                FluenceModedata.AddElementWithValue(DicomTags.BeamType, planbeaminfo.BeamType);
                FluenceModedata.AddElementWithValue(DicomTags.RadiationType, planbeaminfo.RadiationType);
                FluenceModedata.AddElementWithValue(DicomTags.TreatmentDeliveryType, planbeaminfo.TreatmentDeliveryType);

                FluenceModedata.AddElementWithValue(DicomTags.ReferencedBeamNumber, planbeaminfo.ReferencedBeamNumber);
                FluenceModedata.AddElementWithValue(DicomTags.CurrentFractionNumber, currentFractionNumber);
                FluenceModedata.AddElementWithValue(DicomTags.TreatmentTerminationCode, "0");
                FluenceModedata.AddElementWithValue(DicomTags.TreatmentVerificationStatus, "VERIFIED");
                FluenceModedata.AddElementWithValue(DicomTags.SpecifiedPrimaryMeterset, planbeaminfo.SpecifiedPrimaryMeterset);
                FluenceModedata.AddElementWithValue(DicomTags.SpecifiedSecondaryMeterset, planbeaminfo.SpecifiedPrimaryMeterset);

                FluenceModedata.AddElementWithValue(DicomTags.DeliveredPrimaryMeterset, dr["Dosage"].ToString());
                FluenceModedata.AddElementWithValue(DicomTags.DeliveredSecondaryMeterset, dr["Dosage"].ToString());

                FluenceModedata.AddElementWithValue(DicomTags.SpecifiedTreatmentTime, planbeaminfo.SpecifiedPrimaryMeterset);
                FluenceModedata.AddElementWithValue(DicomTags.DeliveredTreatmentTime, dr["Dosage"].ToString());
                // Only the exact string "100%" counts as a normal end; any other percentage is
                // marked MACHINE and carries the row's Interlock as its termination code.
                if (dr["Percent"].ToString() == "100%")
                {
                    FluenceModedata.AddElementWithValue(DicomTags.TreatmentTerminationStatus, "NORMAL");
                }
                else
                {
                    FluenceModedata.AddElementWithValue(DicomTags.TreatmentTerminationCode, dr["Interlock"].ToString());
                    FluenceModedata.AddElementWithValue(DicomTags.TreatmentTerminationStatus, "MACHINE");
                }

                DcmItemSequence controlPointDeliverySequence = new DcmItemSequence(DicomTags.ControlPointDeliverySequence);
                // Builds control points 0 through PointIndex inclusive, so PointIndex 3 gives 4
                // points, matching NumberOfControlPoints below. The plan beam must have at least
                // PointIndex + 1 angle entries.
                for (int j = 0; j <= Convert.ToInt32(dr["PointIndex"]); j++)
                {
                    AnglePlanContentInfoLinac anglePlanContentInfo = planbeaminfo.angleContentSequenceLinac[j];
                    DcmDataset controlPointDeliveryData = new DcmDataset();
                    nowdatetime = nowdatetime.AddSeconds(1.0);
                    controlPointDeliveryData.AddElementWithValue(DicomTags.TreatmentControlPointDate, nowdatetime.ToString("yyyyMMdd"));

                    controlPointDeliveryData.AddElementWithValue(DicomTags.TreatmentControlPointTime,nowdatetime.ToString("HHmmss"));
                    controlPointDeliveryData.AddElementWithValue(DicomTags.PatientSupportAngle, anglePlanContentInfo.PatientSupportAngle);

                    // Only the final point takes the actual gantry angle and dosage from the row;
                    // earlier points copy planned values as if fully delivered.
                    if (j == Convert.ToInt32(dr["PointIndex"]))
                    {
                        controlPointDeliveryData.AddElementWithValue(DicomTags.GantryAngle, dr["Angle"].ToString());
                        controlPointDeliveryData.AddElementWithValue(DicomTags.DeliveredMeterset, dr["Dosage"].ToString());
                        // Planned meterset at this point, e.g. weight 0.5 of final 1.0 with volume
                        // 200 gives 100. Delivered rate is then dosage / 100 * DoseRateSet, so 80
                        // at 400 gives 320. The zero check avoids dividing by zero.
                        double SpecifiedMeterset = anglePlanContentInfo.CumulativeMetersetWeight / planbeaminfo.FinalCumulativeMetersetWeight * planbeaminfo.TreatmentVolume;
                        controlPointDeliveryData.AddElementWithValue(DicomTags.SpecifiedMeterset, SpecifiedMeterset);
                        controlPointDeliveryData.AddElementWithValue(DicomTags.DoseRateSet, anglePlanContentInfo.DoseRateSet);
                        if (SpecifiedMeterset != 0)
                        {
                            controlPointDeliveryData.AddElementWithValue(DicomTags.DoseRateDelivered, Convert.ToDouble(dr["Dosage"].ToString()) / SpecifiedMeterset * anglePlanContentInfo.DoseRateSet);
                        }
                        else
                        {
                            controlPointDeliveryData.AddElementWithValue(DicomTags.DoseRateDelivered, "0");
                        }
                    }
                    else
                    {
                        // Earlier points record the planned angle and the planned per-point
                        // TreatmentVolume as delivered.
                        controlPointDeliveryData.AddElementWithValue(DicomTags.GantryAngle, anglePlanContentInfo.GantryAngle);

                        controlPointDeliveryData.AddElementWithValue(DicomTags.DeliveredMeterset, anglePlanContentInfo.TreatmentVolume);

                        double SpecifiedMeterset = anglePlanContentInfo.CumulativeMetersetWeight / planbeaminfo.FinalCumulativeMetersetWeight * planbeaminfo.TreatmentVolume;
                        controlPointDeliveryData.AddElementWithValue(DicomTags.SpecifiedMeterset, SpecifiedMeterset);
                        controlPointDeliveryData.AddElementWithValue(DicomTags.DoseRateSet, anglePlanContentInfo.DoseRateSet);
                        if (SpecifiedMeterset != 0)
                        {
                            controlPointDeliveryData.AddElementWithValue(DicomTags.DoseRateDelivered, anglePlanContentInfo.TreatmentVolume / SpecifiedMeterset * anglePlanContentInfo.DoseRateSet);
                        }
                        else
                        {
                            controlPointDeliveryData.AddElementWithValue(DicomTags.DoseRateDelivered, "0");
                        }
                    }
                    controlPointDeliveryData.AddElementWithValue(DicomTags.ReferencedControlPointIndex, j);
                    controlPointDeliveryData.AddElementWithValue(DicomTags.NominalBeamEnergyUnit, anglePlanContentInfo.NominalBeamEnergyUnit);
                    controlPointDeliveryData.AddElementWithValue(DicomTags.NominalBeamEnergy, anglePlanContentInfo.NominalBeamEnergy);

                    // The first device item is always ASYMX with jaws at 0\0; each planned device
                    // item is appended after it.
                    DcmItemSequence BeamLimitingDevicePosition = new DcmItemSequence(DicomTags.BeamLimitingDevicePositionSequence);
                    DcmDataset beamLimitingDevicedata = new DcmDataset();
                    beamLimitingDevicedata.AddElementWithValue(DicomTags.RTBeamLimitingDeviceType, "ASYMX");
                    beamLimitingDevicedata.AddElementWithValueString(DicomTags.LeafJawPositions, "0\\0");

                    DcmItemSequenceItem beamLimitingDeviceItem = new DcmItemSequenceItem();
                    beamLimitingDeviceItem.Dataset = beamLimitingDevicedata;
                    BeamLimitingDevicePosition.AddSequenceItem(beamLimitingDeviceItem);

                    foreach (BeamLimitingDevicePositionSequence device in anglePlanContentInfo.beamLimitingDevicePositionSequence)
                    {
                        DcmDataset devicedata = new DcmDataset();
                        devicedata.AddElementWithValue(DicomTags.RTBeamLimitingDeviceType, device.RTBeamLimitingDeviceType);
                        devicedata.AddElementWithValue(DicomTags.LeafJawPositions, device.LeafJawPositions);
                        DcmItemSequenceItem deviceitem = new DcmItemSequenceItem();
                        deviceitem.Dataset = devicedata;
                        BeamLimitingDevicePosition.AddSequenceItem(deviceitem);
                    }
                    controlPointDeliveryData.AddItem(BeamLimitingDevicePosition);
                     controlPointDeliveryData.AddElementWithValue(DicomTags.GantryRotationDirection, anglePlanContentInfo.GantryRotationDirection);
                    controlPointDeliveryData.AddElementWithValue(DicomTags.BeamLimitingDeviceAngle, anglePlanContentInfo.BeamLimitingDeviceAngle);
                    controlPointDeliveryData.AddElementWithValue(DicomTags.BeamLimitingDeviceRotationDirection, anglePlanContentInfo.BeamLimitingDeviceRotationDirection);

                    // HeadFrame picks how table top positions are worked out; any other value
                    // writes no table positions.
                    if (dicomDataSetConfig.patientInfoConfigData.HeadFrame == "DISTANCE_METER")
                    {
                        string[] FameOrigin = planbeaminfo.FameOrigin.Split('\\');
                        // IsocenterPosition and FameOrigin are backslash-separated triples; fewer
                        // than three parts, or non-numeric parts, throw.
                        double[] convertImage = DCMtoTPS(Convert.ToDouble(planbeaminfo.IsocenterPosition.Split('\\')[0]), Convert.ToDouble(planbeaminfo.IsocenterPosition.Split('\\')[1]),Convert.ToDouble(planbeaminfo.IsocenterPosition.Split('\\')[2]), Convert.ToDouble(FameOrigin[0]), Convert.ToDouble(FameOrigin[1]), Convert.ToDouble(FameOrigin[2]));
                        // An empty InclineAngle is treated as 0 degrees; the results land in
                        // Latitude, Longitude and Vertical.
                        TPS2IEC(convertImage[0], convertImage[1], convertImage[2], Convert.ToDouble(String.IsNullOrEmpty(planbeaminfo.InclineAngle) ? "0" : planbeaminfo.InclineAngle));

                        controlPointDeliveryData.AddElementWithValue(DicomTags.TableTopVerticalPosition, Vertical);
                        controlPointDeliveryData.AddElementWithValue(DicomTags.TableTopLongitudinalPosition, Longitude);
                        controlPointDeliveryData.AddElementWithValue(DicomTags.TableTopLateralPosition, Latitude);
                    }

                    if (dicomDataSetConfig.patientInfoConfigData.HeadFrame == "LASER_POINTER")
                    {
                        double FrameOriginX = 0;
                        double FrameOriginY = 0;
                        double FrameOriginZ = 0;
                        // For model name "3b" (any case) the origin is the SETUP beam's isocenter;
                        // otherwise it is FameOrigin, or zero when that is empty. A missing SETUP
                        // beam throws.
                        if (planbeaminfo.ManufacturersModelName.ToLower() != "3b")
                        {
                            if (!string.IsNullOrEmpty(planbeaminfo.FameOrigin))
                            {
                                string[] FameOrigin = planbeaminfo.FameOrigin.Split('\\');
                                FrameOriginX = Convert.ToDouble(FameOrigin[0]);
                                FrameOriginY = Convert.ToDouble(FameOrigin[1]);
                                FrameOriginZ = Convert.ToDouble(FameOrigin[2]);
                            }
                        }
                        else
                        {
                            BeamPlan setupbeammodel = dicomDataSetConfig.beamPlanSequence.FirstOrDefault(o => o.TreatmentDeliveryType == "SETUP");
                            FrameOriginX = Convert.ToDouble(setupbeammodel.IsocenterPosition.Split('\\')[0]);
                            FrameOriginY = Convert.ToDouble(setupbeammodel.IsocenterPosition.Split('\\')[1]);
                            FrameOriginZ = Convert.ToDouble(setupbeammodel.IsocenterPosition.Split('\\')[2]);
                        }

                        double tx = 0;
                        double ty = 0;
                        double tz = 0;

                        tx = Convert.ToDouble(planbeaminfo.IsocenterPosition.Split('\\')[0]) - FrameOriginX;
                        ty = Convert.ToDouble(planbeaminfo.IsocenterPosition.Split('\\')[1]) - FrameOriginY;
                        tz = Convert.ToDouble(planbeaminfo.IsocenterPosition.Split('\\')[2]) - FrameOriginZ;
                        // The offset from the origin is swapped into the other axis order before
                        // the rotation.
                        Dicom2IEC(ref tx, ref ty, ref tz);


                        // All three angles passed are zero, and the offset is negated before the
                        // call.
                        double[] values = TranslationbyCompensationAngle.OffectCompensateRotationZXY(-tx, -ty, -tz, -Degree2Radian(0), -Degree2Radian(0), -Degree2Radian(0));

                        double x = values[0];
                        double y = values[1];
                        double z = values[2];

                        // z becomes vertical, y longitudinal and x lateral.
                        controlPointDeliveryData.AddElementWithValue(DicomTags.TableTopVerticalPosition, z);
                        controlPointDeliveryData.AddElementWithValue(DicomTags.TableTopLongitudinalPosition, y);
                        controlPointDeliveryData.AddElementWithValue(DicomTags.TableTopLateralPosition, x);
                    }
                    DcmItemSequenceItem controlPointDeliveryItem = new DcmItemSequenceItem();
                    controlPointDeliveryItem.Dataset = controlPointDeliveryData;
                    controlPointDeliverySequence.AddSequenceItem(controlPointDeliveryItem);
                }
                FluenceModedata.AddItem(controlPointDeliverySequence);
                FluenceModedata.AddElementWithValue(DicomTags.NumberOfControlPoints, Convert.ToInt32(dr["PointIndex"]) + 1);

                // The calculated dose reference item holds the value "unknown" and points at dose
                // reference number 1.
                DcmItemSequence datacumulativeDose = new DcmItemSequence(DicomTags.ReferencedCalculatedDoseReferenceSequence);
                DcmDataset cumulativeDoseReferenceDoseValue = new DcmDataset();
                cumulativeDoseReferenceDoseValue.AddElementWithValue(DicomTags.CalculatedDoseReferenceDoseValue, "unknown");
                cumulativeDoseReferenceDoseValue.AddElementWithValue(DicomTags.ReferencedDoseReferenceNumber, "1");
                DcmItemSequenceItem cumulativeDoseItem = new DcmItemSequenceItem();
                cumulativeDoseItem.Dataset = cumulativeDoseReferenceDoseValue;
                datacumulativeDose.AddSequenceItem(cumulativeDoseItem);
                FluenceModedata.AddItem(datacumulativeDose);


                DcmItemSequenceItem sessionBeamItem = new DcmItemSequenceItem();
                sessionBeamItem.Dataset = FluenceModedata;
                BeamSequence.Add(sessionBeamItem);
            }

            (dataset.GetItem(DicomTags.TreatmentSessionBeamSequence) as DcmItemSequence).SequenceItems.Remove(sessionBeamSequence.SequenceItems[sessionBeamSequence.SequenceItems.Count - 1]);
            foreach (DcmItemSequenceItem item in BeamSequence)
            {
                (dataset.GetItem(DicomTags.TreatmentSessionBeamSequence) as DcmItemSequence).AddSequenceItem(item);
            }

            // Writes with _planConfig from the constructor, not with the dicomDataSetConfig
            // argument.
            WriteDicomHelper.WriteDicomFileRecord(dataset, _planConfig, SopInstanceUID);
           
        }

        /// <summary>
        /// Subtracts the origin, negates the longitudinal and vertical parts, then shifts all three
        /// by 100. Example: (10, 20, 30) with origin (0, 0, 0) gives (110, 80, 70).
        /// </summary>
        public double[] DCMtoTPS(double lat, double lng, double vrt, double fameoriginlat, double fameoriginlng, double fameoriginvrt)
        {
            double[] convertImage = new double[3];
            double toppsLat = lat - fameoriginlat;
            double toppsLng = lng - fameoriginlng;
            double toppsVrt = vrt - fameoriginvrt;


            toppsLng = -toppsLng;
            toppsVrt = -toppsVrt;


            toppsLat += 100;
            toppsLng += 100;
            toppsVrt += 100;

            convertImage[0] = toppsLat;
            convertImage[1] = toppsLng;
            convertImage[2] = toppsVrt;
            return convertImage;
        }
        /// <summary>
        /// ANG is (90 - InclineAngle) in radians. At 90 degrees ANG is 0 and CosAngle becomes 0,
        /// which drops the rotation terms: input (110, 80, 70) then gives Latitude -10, Longitude
        /// 995 - 30 = 965 and Vertical 20.
        /// </summary>
        public void TPS2IEC(double lat, double lng, double vrt, double InclineAngle)
        {
            double R;
            double A;
            double ANG = ((90 - InclineAngle) * Math.PI) / 180;
            int CosAngle = 1;
            if (ANG == 0)
            {
                CosAngle = 0;
            }
            Latitude = 100 - lat;
            // R and A are the distance and angle of the point measured from a centre 79.5 below
            // the vertical reference, used to rotate it by ANG.
            R = Math.Sqrt(((100 - vrt + 79.5) * (100 - vrt + 79.5)) + ((100 - lng) * (100 - lng)));
            A = Math.Atan(((lng - 100) / (100 - vrt + 79.5)));
            Longitude = (995 - (100 - vrt)) - (((R * Math.Cos(A + ANG) - (100 - vrt + 79.5)) * CosAngle));
            Vertical = 100 - lng - (Math.Sin(A + ANG) * R - (lng - 100)) * CosAngle;
        }
        /// <summary>
        /// Maps (x, y, z) to (x, z, -y), e.g. (1, 2, 3) becomes (1, 3, -2); the returned 0 is
        /// ignored by the caller.
        /// </summary>
        private int Dicom2IEC(ref double x, ref double y, ref double z)
        {
            double tmp = 0;
            //根据gantry reference 采取转换规则
            tmp = y;
            y = z;
            z = -tmp;

            return 0;

        }

        /// <summary>
        /// Degrees to radians, e.g. 180 gives π.
        /// </summary>
        private double Degree2Radian(double degree)
        {
            return (Math.PI / 180) * degree;
        }

    }
}
