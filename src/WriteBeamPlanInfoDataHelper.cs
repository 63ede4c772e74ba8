/*
 * Builds the treatment-record part of a DICOM dataset. The constructor walks the TREATMENT beams
 * of the plan config and pairs each with its "Actual" row from a result table. For each one it
 * appends an item to a Treatment Session Beam Sequence holding plan values, delivered dose,
 * termination status and a Control Point Delivery Sequence. Beam times are chained: a clock starts
 * when the constructor runs and advances by each beam's Dosage value in minutes. Table-top
 * positions come from the coordinate helpers, chosen by the patient's HeadFrame setting; TPS2IEC
 * reports through the public Latitude, Longitude and Vertical fields, which are read straight
 * after it. Private-group tolerance and couch registration values are then added to the top-level
 * dataset.
 */
using Dicom.Data;
using System;
using System.Linq;
using System.Text;
using System.Data;

namespace TORVORO.OIS
{
    /// <summary>
    /// All of the work happens in the constructor; afterwards an instance only carries the
    /// coordinates left by the last TPS2IEC call.
    /// </summary>
    public class WriteBeamPlanInfoDataHelper
    {
        /// <summary>
        /// dcmDataset receives the beam sequence and the private elements. dataTable must hold an
        /// Actual row per treated beam with the Percent, Dosage, Interlock and Angle columns read
        /// below. currentFractionNumber is copied unchanged into every beam item.
        /// </summary>
        public WriteBeamPlanInfoDataHelper(ref DcmDataset dcmDataset, DicomDataSetConfig dicomDataSetConfig, DataTable dataTable, string currentFractionNumber)
        {
            // Start time of the first written beam; it is advanced at the end of each loop pass,
            // so beams are stamped back to back.
            DateTime exposeStartTime = DateTime.Now;

            DcmItemSequence treatmentSessionBeamSequence = new DcmItemSequence(DicomTags.TreatmentSessionBeamSequence);
            // Only beams whose delivery type is exactly TREATMENT are written, in config order; a
            // SETUP beam may still be read below as the 3b frame origin.
            foreach (var beamPlan in dicomDataSetConfig.beamPlanSequence.Where(o => o.TreatmentDeliveryType == "TREATMENT"))
            {
                var beamPlansDr = CommonHelper.GetBeamDataRow(beamPlan.BeamName, "Actual", dataTable);
                // Percent is compared as text: a row reading exactly 0% produces no item and does
                // not advance the clock, while other text such as 0.0% is not skipped.
                if (beamPlansDr["Percent"].ToString() == "0%")
                    continue;

                // Every beam gets one fluence item with the fixed values NON_STANDARD and FF;
                // Split(',') just turns each literal into a one-element array.
                DcmItemSequence primaryFluenceModeSequence = new DcmItemSequence(DicomTags.PrimaryFluenceModeSequence);
                DcmDataset primaryFluenceItemDataset = new DcmDataset();
                if (primaryFluenceItemDataset.AddElement(DicomTags.FluenceMode, DicomVR.CS))
                {
                    primaryFluenceItemDataset.GetCS(DicomTags.FluenceMode).SetValues("NON_STANDARD".Split(','));
                }
                if (primaryFluenceItemDataset.AddElement(DicomTags.FluenceModeID, DicomVR.SH))
                {
                    primaryFluenceItemDataset.GetSH(DicomTags.FluenceModeID).SetValues("FF".Split(','));
                }
                DcmItemSequenceItem primaryFluenceItem = new DcmItemSequenceItem();
                primaryFluenceItem.Dataset = primaryFluenceItemDataset;
                primaryFluenceModeSequence.AddSequenceItem(primaryFluenceItem);

                DcmDataset sequenceDataset = new DcmDataset();
                sequenceDataset.AddItem(primaryFluenceModeSequence);

                sequenceDataset.AddElementWithValue(DicomTags.SourceAxisDistance, beamPlan.SourceAxisDistance);
                sequenceDataset.AddElementWithValue(DicomTags.BeamName, beamPlan.BeamName);
                // In this AddElement/Get/SetValues pattern a value is set only when AddElement
                // returns true; null config strings become empty values rather than being left
                // out. RadiationSourceName takes the PrivateCreator value.
                if (sequenceDataset.AddElement(DicomTags.RadiationSourceName, DicomVR.LO))
                    sequenceDataset.GetLO(DicomTags.RadiationSourceName).SetValues(new string[] { beamPlan.PrivateCreator == null ? "" : beamPlan.PrivateCreator });
                if (sequenceDataset.AddElement(DicomTags.SwitchingStartAngle, DicomVR.DS))
                    sequenceDataset.GetDS(DicomTags.SwitchingStartAngle).SetValues(new string[] { beamPlan.SwitchingStartAngle == null ? "" : beamPlan.SwitchingStartAngle });
                if (sequenceDataset.AddElement(DicomTags.SwitchingStopAngle, DicomVR.DS))
                    sequenceDataset.GetDS(DicomTags.SwitchingStopAngle).SetValues(new string[] { beamPlan.SwitchingStopAngle == null ? "" : beamPlan.SwitchingStopAngle });
                if (sequenceDataset.AddElement(DicomTags.IClearance, DicomVR.IS))
                    sequenceDataset.GetIS(DicomTags.IClearance).SetValues(new string[] { beamPlan.ClearanceLevel5 == null ? "" : beamPlan.ClearanceLevel5 });
                if (sequenceDataset.AddElement(DicomTags.CollimatorDiameter1, DicomVR.DS))
                    sequenceDataset.GetDS(DicomTags.CollimatorDiameter1).SetValues(new string[] { beamPlan.CollimatorDiameter1 == null ? "" : beamPlan.CollimatorDiameter1 });

                // Private tag in group 300B is stored as raw bytes (VR UN) encoded with the system
                // default code page, so how non-ASCII text is encoded depends on the machine's
                // settings.
                if (sequenceDataset.AddElement(new DicomTag(0x300b, 0x1035), DicomVR.UN))
                    sequenceDataset.GetUN(new DicomTag(0x300b, 0x1035)).SetValues(Encoding.Default.GetBytes(beamPlan.SwitchingEnable == null ? "" : beamPlan.SwitchingEnable));

                if (sequenceDataset.AddElement(DicomTags.InclineAngle, DicomVR.DS))
                    sequenceDataset.GetDS(DicomTags.InclineAngle).SetValues(new string[] { beamPlan.InclineAngle == null ? "" : beamPlan.InclineAngle });
                // FL needs a number: null gives 0, otherwise float.Parse uses the current culture
                // and throws on text it cannot read, such as an empty string.
                if (sequenceDataset.AddElement(DicomTags.FixationDevicePitchAngle, DicomVR.FL))
                    sequenceDataset.GetFL(DicomTags.FixationDevicePitchAngle).SetValues(new float[] { beamPlan.FixationDevicePitchAngle == null ? 0f : float.Parse(beamPlan.FixationDevicePitchAngle) });

                sequenceDataset.AddElementWithValue(DicomTags.BeamType, beamPlan.BeamType);
                sequenceDataset.AddElementWithValue(DicomTags.RadiationType, beamPlan.RadiationType);
                if (sequenceDataset.AddElement(DicomTags.RadiationSourceType, DicomVR.CS))
                    sequenceDataset.GetCS(DicomTags.RadiationSourceType).SetValues(new string[] { beamPlan.BeamEnergyType == null ? "" : beamPlan.BeamEnergyType });
                sequenceDataset.AddElementWithValue(DicomTags.TreatmentDeliveryType, beamPlan.TreatmentDeliveryType);

                sequenceDataset.AddElementWithValue(DicomTags.NumberOfControlPoints, beamPlan.NumberOfControlPoints);
                sequenceDataset.AddElementWithValue(DicomTags.SwingAngle, beamPlan.SwingAngle);
                sequenceDataset.AddElementWithValue(DicomTags.CollisionCheck, beamPlan.CollisionCheck);

                sequenceDataset.AddElementWithValue(DicomTags.CollimatorDiameter, beamPlan.CollimatorDiameter);

                sequenceDataset.AddElementWithValue(DicomTags.ReferencedBeamNumber, beamPlan.ReferencedBeamNumber);

                sequenceDataset.AddElementWithValue(DicomTags.CurrentFractionNumber, currentFractionNumber);
                // The termination code starts as 0; for beams that did not reach 100%, the row's
                // Interlock code is also added below.
                sequenceDataset.AddElementWithValue(DicomTags.TreatmentTerminationCode, "0");
                sequenceDataset.AddElementWithValue(DicomTags.TreatmentVerificationStatus, "VERIFIED");

                // SpecifiedPrimaryMeterset feeds the specified primary, secondary and
                // treatment-time values, and the row's Dosage text feeds all three delivered
                // counterparts.
                sequenceDataset.AddElementWithValue(DicomTags.SpecifiedPrimaryMeterset, beamPlan.SpecifiedPrimaryMeterset);
                sequenceDataset.AddElementWithValue(DicomTags.SpecifiedSecondaryMeterset, beamPlan.SpecifiedPrimaryMeterset);
                sequenceDataset.AddElementWithValue(DicomTags.DeliveredPrimaryMeterset, beamPlansDr["Dosage"].ToString());
                sequenceDataset.AddElementWithValue(DicomTags.DeliveredSecondaryMeterset, beamPlansDr["Dosage"].ToString());
                sequenceDataset.AddElementWithValue(DicomTags.SpecifiedTreatmentTime, beamPlan.SpecifiedPrimaryMeterset);
                sequenceDataset.AddElementWithValue(DicomTags.DeliveredTreatmentTime, beamPlansDr["Dosage"].ToString());
                //治疗结束状态，如果正常结束，则按NORMAL处理，否则则报告机器断错
                if (beamPlansDr["Percent"].ToString() == "100%")
                {
                    sequenceDataset.AddElementWithValue(DicomTags.TreatmentTerminationStatus, "NORMAL");
                }
                else
                {//报告机器断错
                    // Reached for any Percent text other than exactly 100%, e.g. 60% or 99.5%, so
                    // the record shows MACHINE with the Interlock column's code.
                    sequenceDataset.AddElementWithValue(DicomTags.TreatmentTerminationCode, beamPlansDr["Interlock"].ToString());
                    sequenceDataset.AddElementWithValue(DicomTags.TreatmentTerminationStatus, "MACHINE");
                }

                // One delivery item per angleContentSequence entry, in order; the first describes
                // the start state, later ones the delivered state.
                DcmItemSequence controlPointDeliverySequence = new DcmItemSequence(DicomTags.ControlPointDeliverySequence);

                var controlPointIndex = 0;
                foreach (var itemInfo in beamPlan.angleContentSequence)
                {
                    DcmDataset sequenceDatasetCP = new DcmDataset();

                    sequenceDatasetCP.AddElementWithValue(DicomTags.NominalBeamEnergy, itemInfo.NominalBeamEnergy);
                    // Scales the plan meterset by this point's share of the final cumulative
                    // weight: weight 0.5 of a final 1.0 with a meterset of 200 gives 100.
                    double specifiedMeterset = itemInfo.CumulativeMetersetWeight / beamPlan.FinalCumulativeMetersetWeight * beamPlan.SpecifiedPrimaryMeterset;
                    sequenceDatasetCP.AddElementWithValue(DicomTags.SpecifiedMeterset, specifiedMeterset);
                    sequenceDatasetCP.AddElementWithValue(DicomTags.NominalBeamEnergyUnit, itemInfo.NominalBeamEnergyUnit);
                    sequenceDatasetCP.AddElementWithValue(DicomTags.GantryRotationDirection, itemInfo.GantryRotationDirection);
                    #region 计算后的X、Y、Z轴比较
                    // Isocenter and FameOrigin are backslash-separated x\y\z strings that need at
                    // least three numeric parts, parsed with the current culture. They go through
                    // DCMtoTPS, then TPS2IEC, whose results are read from the fields, so the call
                    // and the three reads must stay together. An empty InclineAngle is treated as
                    // 0.
                    if (dicomDataSetConfig.patientInfoConfigData.HeadFrame == "DISTANCE_METER")
                    {
                        string[] fameOrigin = beamPlan.FameOrigin.Split('\\');
                        double[] transformPosition = DCMtoTPS(Convert.ToDouble(beamPlan.IsocenterPosition.Split('\\')[0]), Convert.ToDouble(beamPlan.IsocenterPosition.Split('\\')[1]), Convert.ToDouble(beamPlan.IsocenterPosition.Split('\\')[2]), Convert.ToDouble(fameOrigin[0]), Convert.ToDouble(fameOrigin[1]), Convert.ToDouble(fameOrigin[2]));
                        //转换TPS坐标系后的X，Y，Z;
                        TPS2IEC(transformPosition[0], transformPosition[1], transformPosition[2], Convert.ToDouble(!string.IsNullOrEmpty(beamPlan.InclineAngle) ? beamPlan.InclineAngle : "0"));
                        sequenceDatasetCP.AddElementWithValue(DicomTags.TableTopVerticalPosition, Vertical);
                        sequenceDatasetCP.AddElementWithValue(DicomTags.TableTopLongitudinalPosition, Longitude);
                        sequenceDatasetCP.AddElementWithValue(DicomTags.TableTopLateralPosition, Latitude);
                    }
                    // Table position is the isocenter minus a frame origin, reordered into IEC
                    // axes. A HeadFrame value other than these two writes no table-top position at
                    // all.
                    if (dicomDataSetConfig.patientInfoConfigData.HeadFrame == "LASER_POINTER")
                    {
                        double dFrameOriginX = 0;
                        double dFrameOriginY = 0;
                        double dFrameOriginZ = 0;
                        // The model name is lowercased before comparing. For models other than 3b
                        // an empty FameOrigin leaves the origin at 0,0,0, so the raw isocenter is
                        // used.
                        if (beamPlan.ManufacturersModelName.ToLower() != "3b")
                        {
                            if (!string.IsNullOrEmpty(beamPlan.FameOrigin))
                            {
                                string[] strFameOriginPoint = beamPlan.FameOrigin.Split('\\');
                                dFrameOriginX = Convert.ToDouble(strFameOriginPoint[0]);
                                dFrameOriginY = Convert.ToDouble(strFameOriginPoint[1]);
                                dFrameOriginZ = Convert.ToDouble(strFameOriginPoint[2]);
                            }
                        }
                        else
                        {
                            // For 3b the origin is the isocenter of the first SETUP beam in the
                            // config; such a beam is expected to exist, as its IsocenterPosition
                            // is read directly.
                            var dcmSetupPlan = dicomDataSetConfig.beamPlanSequence.FirstOrDefault(o => o.TreatmentDeliveryType == "SETUP");
                            dFrameOriginX = Convert.ToDouble(dcmSetupPlan.IsocenterPosition.Split('\\')[0]);
                            dFrameOriginY = Convert.ToDouble(dcmSetupPlan.IsocenterPosition.Split('\\')[1]);
                            dFrameOriginZ = Convert.ToDouble(dcmSetupPlan.IsocenterPosition.Split('\\')[2]);
                        }

                        double m_dRTX = 0;
                        double m_dRTY = 0;
                        double m_dRTZ = 0;
                        // Example: isocenter 10\20\30 with an origin of 0,0,0 gives 10, 20, 30.
                        m_dRTX = Convert.ToDouble(beamPlan.IsocenterPosition.Split('\\')[0]) - dFrameOriginX;
                        m_dRTY = Convert.ToDouble(beamPlan.IsocenterPosition.Split('\\')[1]) - dFrameOriginY;
                        m_dRTZ = Convert.ToDouble(beamPlan.IsocenterPosition.Split('\\')[2]) - dFrameOriginZ;

                        // Keeps x, moves z into y and the negated old y into z: 10, 20, 30 becomes
                        // 10, 30, -20.
                        Dicom2IEC(ref m_dRTX, ref m_dRTY, ref m_dRTZ);
                        double m_dRTX2;
                        double m_dRTY2;
                        double m_dRTZ2;
                        // The negated point is passed with all three rotation angles set to 0
                        // degrees, converted to radians.
                        double[] dTransPoint = TranslationbyCompensationAngle.OffectCompensateRotationZXY(-m_dRTX, -m_dRTY, -m_dRTZ, -Degree2Radian(0), -Degree2Radian(0), -Degree2Radian(0));
                        m_dRTX2 = dTransPoint[0];
                        m_dRTY2 = dTransPoint[1];
                        m_dRTZ2 = dTransPoint[2];

                        // Z, Y and X of the result go to vertical, longitudinal and lateral
                        // respectively.
                        sequenceDatasetCP.AddElementWithValue(DicomTags.TableTopVerticalPosition, m_dRTZ2);
                        sequenceDatasetCP.AddElementWithValue(DicomTags.TableTopLongitudinalPosition, m_dRTY2);
                        sequenceDatasetCP.AddElementWithValue(DicomTags.TableTopLateralPosition, m_dRTX2);
                    }
                    #endregion

                    // First control point: stamped at the beam's start time, with the plan's
                    // gantry angle and zero delivered meterset and dose rates.
                    if (controlPointIndex == 0)
                    {
                        sequenceDatasetCP.AddElementWithValue(DicomTags.TreatmentControlPointDate, exposeStartTime.ToString("yyyyMMdd"));
                        sequenceDatasetCP.AddElementWithValue(DicomTags.TreatmentControlPointTime, exposeStartTime.ToString("HHmmss"));
                        sequenceDatasetCP.AddElementWithValue(DicomTags.GantryAngle, itemInfo.GantryAngle);
                        sequenceDatasetCP.AddElementWithValue(DicomTags.PatientSupportAngle, itemInfo.PatientSupportAngle);
                        sequenceDatasetCP.AddElementWithValue(DicomTags.DeliveredMeterset, "0");
                        sequenceDatasetCP.AddElementWithValue(DicomTags.DoseRateDelivered, "0");
                        sequenceDatasetCP.AddElementWithValue(DicomTags.ReferencedControlPointIndex, "0");
                        sequenceDatasetCP.AddElementWithValue(DicomTags.DoseRateSet, "0");
                    }
                    else
                    {
                        // Later control points are stamped at the beam start plus Dosage read as
                        // minutes, e.g. 10:00:00 plus 2.5 gives 10:02:30; the date rolls over past
                        // midnight.
                        DateTime dt = exposeStartTime.AddMinutes(Convert.ToDouble(beamPlansDr["Dosage"].ToString()));
                        sequenceDatasetCP.AddElementWithValue(DicomTags.TreatmentControlPointDate, dt.ToString("yyyyMMdd"));
                        sequenceDatasetCP.AddElementWithValue(DicomTags.TreatmentControlPointTime, dt.ToString("HHmmss"));
                        // Gantry angle comes from the row's Angle column, not the plan, and the
                        // delivered meterset is the whole beam's Dosage.
                        sequenceDatasetCP.AddElementWithValue(DicomTags.GantryAngle, beamPlansDr["Angle"].ToString());
                        sequenceDatasetCP.AddElementWithValue(DicomTags.PatientSupportAngle, itemInfo.PatientSupportAngle);

                        sequenceDatasetCP.AddElementWithValue(DicomTags.DeliveredMeterset, beamPlansDr["Dosage"].ToString());//累计剂量
                        sequenceDatasetCP.AddElementWithValue(DicomTags.DoseRateSet, itemInfo.DoseRateSet.ToString());
                        //计算 Dose Rate
                        double dDoseRateDelivered = Convert.ToDouble(beamPlansDr["Dosage"].ToString()) / specifiedMeterset * itemInfo.DoseRateSet;//SpecifiedMeterset标准剂量跳数
                        // Scales the set rate by dosage over specified meterset: Dosage 50,
                        // specified 100 and DoseRateSet 400 give 200.
                        sequenceDatasetCP.AddElementWithValue(DicomTags.DoseRateDelivered, dDoseRateDelivered);

                        // Every control point after the first references index 1.
                        sequenceDatasetCP.AddElementWithValue(DicomTags.ReferencedControlPointIndex, "1");
                    }

                    DcmItemSequenceItem controlPointDeliverySequenceItem = new DcmItemSequenceItem();
                    controlPointDeliverySequenceItem.Dataset = sequenceDatasetCP;
                    controlPointDeliverySequence.AddSequenceItem(controlPointDeliverySequenceItem);

                    controlPointIndex++;
                }
                sequenceDataset.AddItem(controlPointDeliverySequence);

                // Each beam also gets a fixed dose reference item with value unknown and dose
                // reference number 1.
                DcmItemSequence referencedCalculatedDoseReferenceSequence = new DcmItemSequence(DicomTags.ReferencedCalculatedDoseReferenceSequence);
                DcmDataset referencedCalculatedDoseReferenceSequenceDataset = new DcmDataset();
                referencedCalculatedDoseReferenceSequenceDataset.AddElementWithValue(DicomTags.CalculatedDoseReferenceDoseValue, "unknown");
                referencedCalculatedDoseReferenceSequenceDataset.AddElementWithValue(DicomTags.ReferencedDoseReferenceNumber, "1");
                DcmItemSequenceItem referencedCalculatedDoseReferenceSequenceItem = new DcmItemSequenceItem();
                referencedCalculatedDoseReferenceSequenceItem.Dataset = referencedCalculatedDoseReferenceSequenceDataset;
                referencedCalculatedDoseReferenceSequence.AddSequenceItem(referencedCalculatedDoseReferenceSequenceItem);
                sequenceDataset.AddItem(referencedCalculatedDoseReferenceSequence);


                // The beam item is appended after its control points are complete. The clock then
                // moves on by this beam's Dosage minutes, so the next beam starts where this one
                // ended.
                DcmItemSequenceItem treatmentSessionBeamSequenceItem = new DcmItemSequenceItem();
                treatmentSessionBeamSequenceItem.Dataset = sequenceDataset;
                treatmentSessionBeamSequence.AddSequenceItem(treatmentSessionBeamSequenceItem);

                //当前射野照射完毕，记时跳转到下一个开始时间
                exposeStartTime = exposeStartTime.AddMinutes(Convert.ToDouble(beamPlansDr["Dosage"].ToString()));
            }

            // Added even when no beam qualified, in which case the sequence is empty.
            dcmDataset.AddItem(treatmentSessionBeamSequence);

            #region 患者信息

            // Private group 300B tolerance and couch registration values from the patient config;
            // as above, null strings become empty values and each is set only if AddElement
            // returns true.
            if (dcmDataset.AddElement(new DicomTag(0x300b, 0x1028), DicomVR.CS))
                dcmDataset.GetCS(new DicomTag(0x300b, 0x1028)).SetValues(new string[] { dicomDataSetConfig.patientInfoConfigData.CollimatorTolerence == null ? "" : dicomDataSetConfig.patientInfoConfigData.CollimatorTolerence });
            if (dcmDataset.AddElement(new DicomTag(0x300b, 0x1029), DicomVR.CS))
                dcmDataset.GetCS(new DicomTag(0x300b, 0x1029)).SetValues(new string[] { dicomDataSetConfig.patientInfoConfigData.SwingangleTolerence == null ? "" : dicomDataSetConfig.patientInfoConfigData.SwingangleTolerence });
            //Table Top registration vertical: VRT,注册误差
            if (dcmDataset.AddElement(new DicomTag(0x300b, 0x1031), DicomVR.DS))
                dcmDataset.GetDS(new DicomTag(0x300b, 0x1031)).SetValues(new string[] { dicomDataSetConfig.patientInfoConfigData.CouchRegistrationVert == null ? "" : dicomDataSetConfig.patientInfoConfigData.CouchRegistrationVert });
            //Table Top registration longitude: LNG
            if (dcmDataset.AddElement(new DicomTag(0x300b, 0x1032), DicomVR.DS))
                dcmDataset.GetDS(new DicomTag(0x300b, 0x1032)).SetValues(new string[] { dicomDataSetConfig.patientInfoConfigData.CouchRegistrationLong == null ? "" : dicomDataSetConfig.patientInfoConfigData.CouchRegistrationLong });
            //Table Top registration lateral: LAT
            if (dcmDataset.AddElement(new DicomTag(0x300b, 0x1033), DicomVR.DS))
                dcmDataset.GetDS(new DicomTag(0x300b, 0x1033)).SetValues(new string[] { dicomDataSetConfig.patientInfoConfigData.CouchRegistrationLat == null ? "" : dicomDataSetConfig.patientInfoConfigData.CouchRegistrationLat });

            // PatientOrigin is written as a DS value in the same private group.
            if (dcmDataset.AddElement(new DicomTag(0x300b, 0x1080), DicomVR.DS))
                dcmDataset.GetDS(new DicomTag(0x300b, 0x1080)).SetValues(new string[] { dicomDataSetConfig.patientInfoConfigData.PatientOrigin == null ? "" : dicomDataSetConfig.patientInfoConfigData.PatientOrigin });
            #endregion
        }
        /// <summary>
        /// DCM的坐标转换到TPS的坐标
        /// </summary>
        /// <param name="lat"></param>
        /// <param name="lng"></param>
        /// <param name="vrt"></param>
        /// <param name="fameoriginlat"></param>
        /// <param name="fameoriginlng"></param>
        /// <param name="fameoriginvrt"></param>
        /// <returns></returns>
        public double[] DCMtoTPS(double lat, double lng, double vrt, double fameoriginlat, double fameoriginlng, double fameoriginvrt)
        {
            // Subtracts the frame origin, negates longitude and vertical, then shifts all three by
            // 100. Example: point 110, 90, 95 with origin 100, 100, 100 gives differences 10, -10,
            // -5, flipped to 10, 10, 5, returned as 110, 110, 105.
            double[] transformPosition = new double[3];

            double vLatitude = lat - fameoriginlat;
            double vLongitude = lng - fameoriginlng;
            double vVertical = vrt - fameoriginvrt;

            vLongitude = -vLongitude;
            vVertical = -vVertical;
            vLatitude = vLatitude + 100;
            vLongitude = vLongitude + 100;
            vVertical = vVertical + 100;

            transformPosition[0] = vLatitude;    //转换后的X
            transformPosition[1] = vLongitude;   //转换后的Y
            transformPosition[2] = vVertical;    //转换后的Z

            return transformPosition;
        }
        /// <summary>
        /// TPS坐标系转换到IEC转换系统的坐标
        /// </summary>
        /// <param name="lat">X</param>
        /// <param name="lng">Y</param>
        /// <param name="vrt">Z</param>
        /// <param name="InclineAngle">试床机架角度</param>
        public void TPS2IEC(double lat, double lng, double vrt, double InclineAngle)
        {
            // A coefficient of 1 applies the incline correction; it becomes 0 only when c is
            // exactly 0.
            int InclinCoeffic = 1;                         //俯仰角系数
            double a, b;
            // c is 90 minus the incline, in radians: an incline of 90 gives c = 0, an incline of 0
            // gives c = pi/2.
            double c = (90 - InclineAngle) * Math.PI / 180;//c为试床机架角度
            if (c == 0)
            {
                InclinCoeffic = 0;
            }

            // Results are stored in the Latitude, Longitude and Vertical fields instead of being
            // returned. Lateral is 100 minus X, which removes DCMtoTPS's shift of 100 and flips
            // the sign.
            Latitude = 100 - lat;                               //转换后的X
            // a and b are the radius and angle of the point (100 - vrt + 79.5, lng - 100). Atan is
            // used rather than Atan2, so b stays between -90 and 90 degrees.
            a = Math.Sqrt((100 - vrt + 79.5) * (100 - vrt + 79.5) + (100 - lng) * (100 - lng));
            b = Math.Atan((lng - 100) / (100 - vrt + 79.5));
            // The bracketed terms are how much each coordinate of that point changes when it is
            // rotated by c; with InclinCoeffic 0 they drop out. Example: input 110, 110, 105 at
            // incline 90 gives Latitude -10, Longitude 1000, Vertical -10.
            Longitude = 995 - (100 - vrt) - (a * Math.Cos(b + c) - (100 - vrt + 79.5)) * InclinCoeffic;            // 转换后的Y
            Vertical = 100 - lng - (Math.Sin(b + c) * a - (lng - 100)) * InclinCoeffic;           // 转换后的Z
        }

        /// <summary>
        /// DICOM坐标系y轴方向与TPS一致，z方向相反，IEC则正好相反
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        private int Dicom2IEC(ref double x, ref double y, ref double z)
        {
            // The result comes back through the ref arguments: x is untouched, y takes the old z,
            // and z takes the negated old y. The return value is always 0.
            double dRTX = 0;
            dRTX = y;
            y = z;
            z = -dRTX;
            return 0;
        }

        /// <summary>
        /// Example: 180 degrees gives pi, and 0 gives 0.
        /// </summary>
        private double Degree2Radian(double degree)
        {
            return (Math.PI / 180.0) * degree;
        }

        /// <summary>
        /// Output of TPS2IEC; each call overwrites all three, so they only hold the most recent
        /// call's values.
        /// </summary>
        public double Latitude;
        public double Longitude;
        public double Vertical;
    }
}
