/*
 * Builds the treatment session beam sequence of an RT beams treatment record from the configured
 * linac beams and a table of delivery results. The constructor walks each TREATMENT beam and looks
 * up its Actual row. It turns the plan control points up to the row's PointIndex into delivered
 * control-point items, and the last item takes its angle and dose from the row. Table-top
 * positions come from one of two head-frame modes: DCMtoTPS then TPS2IEC, which leaves its results
 * in the three public fields, or an isocenter offset passed through Dicom2IEC. Everything goes
 * into the caller's dataset as one sequence at the end.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Dicom;
using Dicom.Data;
using System.Data;
using System.Xml.Serialization;

namespace TORVORO.OIS
{
    public class WriteBeamPlanInfoLinacDataHelper
    {

        /// <summary>
        /// Table-top results written by TPS2IEC and read right after it in the DISTANCE_METER
        /// branch; they keep the last computed values between calls, so they only mean something
        /// after TPS2IEC has run for the current control point.
        /// </summary>
        public double Latitude;   //横方向
        public double Longitude;  //纵方向
        public double Vertical;   //垂直方向

        /// <summary>
        /// Fills dcmDataset with one TreatmentSessionBeamSequence. The table must hold an Actual
        /// row for each treatment beam with Percent, Dosage, Interlock, PointIndex and Angle
        /// columns. PointIndex must parse as an int no larger than the last index of the beam's
        /// angleContentSequenceLinac, or the call throws. currentFractionNumber is copied as given
        /// into every beam item.
        /// </summary>
        public WriteBeamPlanInfoLinacDataHelper(ref DcmDataset dcmDataset, DicomDataSetConfig dicomDataSetConfig, DataTable dataTable, string currentFractionNumber)
        {
            // One clock shared by all beams: each control point advances it by one second, so
            // stamps keep rising across beams, e.g. two beams with PointIndex 2 and 1 get now+1s
            // to now+3s and then now+4s to now+5s.
            DateTime dtDate = DateTime.Now;
            DcmItemSequence treatmentSessionBeamSequence = new DcmItemSequence(DicomTags.TreatmentSessionBeamSequence);

            // Only beams whose delivery type is exactly TREATMENT are written, in the order of the
            // configured sequence; SETUP and other beams get no item.
            foreach (BeamPlanLinac beamPlan in dicomDataSetConfig.beamPlanLinacSequence.Where(o => o.TreatmentDeliveryType == "TREATMENT"))
            {
                DataRow dr = CommonHelper.GetBeamDataRow(beamPlan.BeamName, "Actual", dataTable);
                // A beam whose Actual row reads exactly "0%" gets no item at all and uses no time
                // stamps; any other percent, partial ones included, is written.
                if (dr["Percent"].ToString() == "0%")
                {
                    continue;
                }

                // Each beam item carries a one-item primary fluence mode sequence; the value is
                // set only when AddElement reports it added the element, and Split(',') on a
                // string with no comma gives a one-element array.
                DcmItemSequence currentPrimaryFluenceModeSequence = new DcmItemSequence(DicomTags.PrimaryFluenceModeSequence);
                DcmDataset currentDcmDataset = new DcmDataset();
                if (currentDcmDataset.AddElement(DicomTags.FluenceMode, DicomVR.CS))
                {
                    currentDcmDataset.GetCS(DicomTags.FluenceMode).SetValues("STANDARD".Split(','));
                }
                DcmItemSequenceItem dcmItemSequenceItem = new DcmItemSequenceItem();
                dcmItemSequenceItem.Dataset = currentDcmDataset;
                currentPrimaryFluenceModeSequence.AddSequenceItem(dcmItemSequenceItem);

                DcmDataset sequenceDataset = new DcmDataset();
                sequenceDataset.AddItem(currentPrimaryFluenceModeSequence);
                sequenceDataset.AddElementWithValue(DicomTags.SourceAxisDistance, beamPlan.SourceAxisDistance);
                sequenceDataset.AddElementWithValue(DicomTags.BeamName, beamPlan.BeamName);
                sequenceDataset.AddElementWithValue(DicomTags.BeamType, beamPlan.BeamType);
                sequenceDataset.AddElementWithValue(DicomTags.RadiationType, beamPlan.RadiationType);
                sequenceDataset.AddElementWithValue(DicomTags.TreatmentDeliveryType, beamPlan.TreatmentDeliveryType);
                sequenceDataset.AddElementWithValue(DicomTags.ReferencedBeamNumber, beamPlan.ReferencedBeamNumber);
                sequenceDataset.AddElementWithValue(DicomTags.CurrentFractionNumber, currentFractionNumber);
                // The termination code starts as "0"; a partial delivery adds the row's Interlock
                // under this same tag further down.
                sequenceDataset.AddElementWithValue(DicomTags.TreatmentTerminationCode, "0");
                sequenceDataset.AddElementWithValue(DicomTags.TreatmentVerificationStatus, "VERIFIED");
                sequenceDataset.AddElementWithValue(DicomTags.SpecifiedPrimaryMeterset, beamPlan.SpecifiedPrimaryMeterset);
                // The secondary meterset and the specified treatment time take the primary
                // specified meterset value; the delivered metersets and time take the Actual
                // row's Dosage.
                sequenceDataset.AddElementWithValue(DicomTags.SpecifiedSecondaryMeterset, beamPlan.SpecifiedPrimaryMeterset);
                sequenceDataset.AddElementWithValue(DicomTags.DeliveredPrimaryMeterset, dr["Dosage"].ToString());
                sequenceDataset.AddElementWithValue(DicomTags.DeliveredSecondaryMeterset, dr["Dosage"].ToString());
                sequenceDataset.AddElementWithValue(DicomTags.SpecifiedTreatmentTime, beamPlan.SpecifiedPrimaryMeterset);
                sequenceDataset.AddElementWithValue(DicomTags.DeliveredTreatmentTime, dr["Dosage"].ToString());

                // Only the exact text "100%" counts as NORMAL; e.g. "99%" or "100.0%" takes the
                // MACHINE branch with the interlock code.
                if (dr["Percent"].ToString() == "100%")
                {
                    sequenceDataset.AddElementWithValue(DicomTags.TreatmentTerminationStatus, "NORMAL");
                }
                else
                {
                    sequenceDataset.AddElementWithValue(DicomTags.TreatmentTerminationCode, dr["Interlock"].ToString());
                    sequenceDataset.AddElementWithValue(DicomTags.TreatmentTerminationStatus, "MACHINE");
                }


                DcmItemSequence currentControlPointDeliverySequence = new DcmItemSequence(DicomTags.ControlPointDeliverySequence);
                
                // PointIndex is the last control point reached, counted from zero, so the loop
                // below is inclusive and writes PointIndex + 1 items; e.g. PointIndex 4 gives
                // control points 0 to 4.
                int endRow = int.Parse(dr["PointIndex"].ToString());

                for (int anglePlanContentIndex = 0; anglePlanContentIndex <= endRow; anglePlanContentIndex++)
                {
                    // Indexing throws if PointIndex reaches past the plan's control points.
                    AnglePlanContentInfoLinac anglePlanContent = beamPlan.angleContentSequenceLinac[anglePlanContentIndex];

                    DcmDataset currentDicomDataset = new DcmDataset();
                    dtDate = dtDate.AddSeconds(1);//一个CP计划1s
                    currentDicomDataset.AddElementWithValue(DicomTags.TreatmentControlPointDate, dtDate.ToString("yyyyMMdd"));
                    currentDicomDataset.AddElementWithValue(DicomTags.TreatmentControlPointTime, dtDate.ToString("HHmmss"));
                    currentDicomDataset.AddElementWithValue(DicomTags.PatientSupportAngle, anglePlanContent.PatientSupportAngle);
                    // The last control point reports what the row recorded: gantry angle and
                    // delivered meterset come from the Actual row, not the plan.
                    if (anglePlanContentIndex == endRow)
                    {
                        currentDicomDataset.AddElementWithValue(DicomTags.GantryAngle, dr["Angle"].ToString());
                        currentDicomDataset.AddElementWithValue(DicomTags.DeliveredMeterset, dr["Dosage"].ToString());

                        // Planned meterset at this point is the reached weight fraction times the
                        // beam total: e.g. cumulative weight 0.5 over final weight 1.0 with
                        // TreatmentVolume 200 gives 100.
                        double specifiedMeterset = anglePlanContent.CumulativeMetersetWeight / beamPlan.FinalCumulativeMetersetWeight * beamPlan.TreatmentVolume;
                        currentDicomDataset.AddElementWithValue(DicomTags.SpecifiedMeterset, specifiedMeterset);
                        currentDicomDataset.AddElementWithValue(DicomTags.DoseRateSet, anglePlanContent.DoseRateSet);
                        // Delivered dose rate scales the set rate by delivered over specified
                        // meterset: e.g. Dosage 50 against 100 at DoseRateSet 600 gives 300. A
                        // zero specified meterset, such as at a point whose cumulative weight is
                        // 0, writes "0" instead of dividing.
                        if (specifiedMeterset != 0)
                        {
                            currentDicomDataset.AddElementWithValue(DicomTags.DoseRateDelivered, Convert.ToDouble(dr["Dosage"].ToString()) / specifiedMeterset * anglePlanContent.DoseRateSet);
                        }
                        else
                        {
                            currentDicomDataset.AddElementWithValue(DicomTags.DoseRateDelivered, "0");
                        }
                    }
                    else
                    {
                        // Every point before the last repeats planned values: the plan's gantry
                        // angle and the point's TreatmentVolume as delivered meterset.
                        currentDicomDataset.AddElementWithValue(DicomTags.GantryAngle, anglePlanContent.GantryAngle);
                        currentDicomDataset.AddElementWithValue(DicomTags.DeliveredMeterset, anglePlanContent.TreatmentVolume);

                        double specifiedMeterset = anglePlanContent.CumulativeMetersetWeight / beamPlan.FinalCumulativeMetersetWeight * beamPlan.TreatmentVolume;
                        currentDicomDataset.AddElementWithValue(DicomTags.SpecifiedMeterset, specifiedMeterset);
                        currentDicomDataset.AddElementWithValue(DicomTags.DoseRateSet, anglePlanContent.DoseRateSet);
                        if (specifiedMeterset != 0)
                        {
                            // Same scaling as the last point but with the planned TreatmentVolume;
                            // e.g. TreatmentVolume 100 against specified 100 gives back
                            // DoseRateSet unchanged.
                            currentDicomDataset.AddElementWithValue(DicomTags.DoseRateDelivered, anglePlanContent.TreatmentVolume / specifiedMeterset * anglePlanContent.DoseRateSet);
                        }
                        else
                        {
                            currentDicomDataset.AddElementWithValue(DicomTags.DoseRateDelivered, "0");
                        }
                    }

                    // The reference index is the loop index, so items follow the plan's control
                    // point order from 0.
                    currentDicomDataset.AddElementWithValue(DicomTags.ReferencedControlPointIndex, anglePlanContentIndex);
                    currentDicomDataset.AddElementWithValue(DicomTags.NominalBeamEnergyUnit, anglePlanContent.NominalBeamEnergyUnit);
                    currentDicomDataset.AddElementWithValue(DicomTags.NominalBeamEnergy, anglePlanContent.NominalBeamEnergy);
                   
                    // The device position sequence always starts with an ASYMX item holding the
                    // two-value jaw pair 0\0, then appends each device from the plan control point
                    // in its own order; a point with no devices still gets the ASYMX item.
                    DcmItemSequence currentBeamLimitingDevicePositionSequence = new DcmItemSequence(DicomTags.BeamLimitingDevicePositionSequence);
                    DcmDataset currentBeamLimitingDevicePositionDataset = new DcmDataset();
                    currentBeamLimitingDevicePositionDataset.AddElementWithValue(DicomTags.RTBeamLimitingDeviceType, "ASYMX");
                    currentBeamLimitingDevicePositionDataset.AddElementWithValueString(DicomTags.LeafJawPositions, "0\\0");
                    DcmItemSequenceItem currentBeamLimitingDeviceInnerDcmItem = new DcmItemSequenceItem();
                    currentBeamLimitingDeviceInnerDcmItem.Dataset = currentBeamLimitingDevicePositionDataset;
                    currentBeamLimitingDevicePositionSequence.AddSequenceItem(currentBeamLimitingDeviceInnerDcmItem);
                    
                    foreach (BeamLimitingDevicePositionSequence beamLimitingDeviceContent in anglePlanContent.beamLimitingDevicePositionSequence)
                    {
                        DcmDataset currentBeamLimitingDevicePositionDataset2 = new DcmDataset();
                        currentBeamLimitingDevicePositionDataset2.AddElementWithValue(DicomTags.RTBeamLimitingDeviceType, beamLimitingDeviceContent.RTBeamLimitingDeviceType);
                        currentBeamLimitingDevicePositionDataset2.AddElementWithValue(DicomTags.LeafJawPositions, beamLimitingDeviceContent.LeafJawPositions);

                        DcmItemSequenceItem currentBeamLimitingDeviceInnerDcmItem2 = new DcmItemSequenceItem();
                        currentBeamLimitingDeviceInnerDcmItem2.Dataset = currentBeamLimitingDevicePositionDataset2;
                        currentBeamLimitingDevicePositionSequence.AddSequenceItem(currentBeamLimitingDeviceInnerDcmItem2);
                    }
                    currentDicomDataset.AddItem(currentBeamLimitingDevicePositionSequence);


                    currentDicomDataset.AddElementWithValue(DicomTags.GantryRotationDirection, anglePlanContent.GantryRotationDirection);
                    currentDicomDataset.AddElementWithValue(DicomTags.BeamLimitingDeviceAngle, anglePlanContent.BeamLimitingDeviceAngle);
                    currentDicomDataset.AddElementWithValue(DicomTags.BeamLimitingDeviceRotationDirection, anglePlanContent.BeamLimitingDeviceRotationDirection);

                    // Both HeadFrame checks are exact string matches; any other value writes no
                    // table-top positions for the control point.
                    if (dicomDataSetConfig.patientInfoConfigData.HeadFrame == "DISTANCE_METER")
                    {
                        //以机头荧光点为坐标原点，由距离计位置获取体膜位移
                        string[] strList = beamPlan.FameOrigin.Split('\\');
                        double[] shift = DCMtoTPS(
                            Convert.ToDouble(beamPlan.IsocenterPosition.Split('\\')[0]),
                            Convert.ToDouble(beamPlan.IsocenterPosition.Split('\\')[1]),
                            Convert.ToDouble(beamPlan.IsocenterPosition.Split('\\')[2]),
                            Convert.ToDouble(strList[0]),
                            Convert.ToDouble(strList[1]),
                            Convert.ToDouble(strList[2]));

                        //设置床的倾角
                        TPS2IEC(shift[0], shift[1], shift[2], Convert.ToDouble(string.IsNullOrEmpty(beamPlan.InclineAngle) ? "0" : beamPlan.InclineAngle));//正负1.5，正右负左 度

                        // These values were stored by TPS2IEC just above rather than returned; an
                        // empty or null InclineAngle was taken as 0 degrees.
                        currentDicomDataset.AddElementWithValue(DicomTags.TableTopVerticalPosition, Vertical);
                        currentDicomDataset.AddElementWithValue(DicomTags.TableTopLongitudinalPosition, Longitude);
                        currentDicomDataset.AddElementWithValue(DicomTags.TableTopLateralPosition, Latitude);
                    }

                    if (dicomDataSetConfig.patientInfoConfigData.HeadFrame == "LASER_POINTER")
                    {
                        //激光灯头 IsocenterPosition-FameOrigin = 偏移，标称
                        double xStand = 0.0;
                        double yStand = 0.0;
                        double zStand = 0.0;

                        //针对三巴刻度值标准设置
                        if (beamPlan.ManufacturersModelName.ToLower() != "3b")
                        {
                            if (!String.IsNullOrEmpty(beamPlan.FameOrigin))
                            {
                                string[] strFameOrigin = beamPlan.FameOrigin.Split('\\');
                                xStand = Convert.ToDouble(strFameOrigin[0]);
                                yStand = Convert.ToDouble(strFameOrigin[1]);
                                zStand = Convert.ToDouble(strFameOrigin[2]);
                            }

                        }
                        else//三巴以摆位射野的等中心为标准值
                        {
                            // This reads beamPlanSequence, not beamPlanLinacSequence. If there is
                            // no SETUP beam, setupBeam is null and the next line throws.
                            BeamPlan setupBeam = dicomDataSetConfig.beamPlanSequence.FirstOrDefault(o => o.TreatmentDeliveryType == "SETUP");
                            xStand = Convert.ToDouble(setupBeam.IsocenterPosition.Split('\\')[0]);
                            yStand = Convert.ToDouble(setupBeam.IsocenterPosition.Split('\\')[1]);
                            zStand = Convert.ToDouble(setupBeam.IsocenterPosition.Split('\\')[2]);
                        }
                        //实际值
                        double xR = 0.0;
                        double yR = 0.0;
                        double zR = 0.0;
                        // Offset of this beam's isocenter from the reference point; e.g. isocenter
                        // 10\20\30 against reference 4\5\6 gives 6, 15, 24.
                        xR = Convert.ToDouble(beamPlan.IsocenterPosition.Split('\\')[0]) - xStand;
                        yR = Convert.ToDouble(beamPlan.IsocenterPosition.Split('\\')[1]) - yStand;
                        zR = Convert.ToDouble(beamPlan.IsocenterPosition.Split('\\')[2]) - zStand;

                        //Dicom 坐标系转雅 置
                        Dicom2IEC(ref xR, ref yR, ref zR);
                        // Dicom2IEC has swapped the axes in place, and the negated offset goes on
                        // with all three rotation angles zero; continuing the example, 6, 15, 24
                        // becomes 6, 24, -15 and is passed as -6, -24, 15. The result's entries 0,
                        // 1 and 2 are written as lateral, longitudinal and vertical.
                        double[] pos = TranslationbyCompensationAngle.OffectCompensateRotationZXY(-xR, -yR, -zR, -Degree2Radian(0), -Degree2Radian(0), -Degree2Radian(0));
                        double lateral = pos[0];
                        double longitudinal = pos[1];
                        double vertical = pos[2];
                        currentDicomDataset.AddElementWithValue(DicomTags.TableTopVerticalPosition, vertical);
                        currentDicomDataset.AddElementWithValue(DicomTags.TableTopLongitudinalPosition, longitudinal);
                        currentDicomDataset.AddElementWithValue(DicomTags.TableTopLateralPosition, lateral);
                    }


                    DcmItemSequenceItem currentControlPointDeliveryItem = new DcmItemSequenceItem();
                    currentControlPointDeliveryItem.Dataset = currentDicomDataset;
                    currentControlPointDeliverySequence.AddSequenceItem(currentControlPointDeliveryItem);
                }
                // The control point sequence is attached once the loop ends, and
                // NumberOfControlPoints matches the PointIndex + 1 items written.
                sequenceDataset.AddItem(currentControlPointDeliverySequence);

                sequenceDataset.AddElementWithValue(DicomTags.NumberOfControlPoints, endRow + 1);
                DcmItemSequence currentReferencedCalculatedDoseReferenceSequence =
                    new DcmItemSequence(DicomTags.ReferencedCalculatedDoseReferenceSequence);

                // Each beam refers to dose reference number 1 with the literal dose value
                // "unknown".
                DcmDataset currentReferencedCalculatedDoseReferenceDataset = new DcmDataset();
                currentReferencedCalculatedDoseReferenceDataset.AddElementWithValue(
                    DicomTags.CalculatedDoseReferenceDoseValue, "unknown");
                currentReferencedCalculatedDoseReferenceDataset.AddElementWithValue(
                    DicomTags.ReferencedDoseReferenceNumber, "1");
                DcmItemSequenceItem currentReferencedCalculatedDoseReferenceItem = new DcmItemSequenceItem();
                currentReferencedCalculatedDoseReferenceItem.Dataset = currentReferencedCalculatedDoseReferenceDataset;
                currentReferencedCalculatedDoseReferenceSequence.AddSequenceItem(
                    currentReferencedCalculatedDoseReferenceItem);
                sequenceDataset.AddItem(currentReferencedCalculatedDoseReferenceSequence);

                DcmItemSequenceItem treatmentSessionBeamSequenceItem = new DcmItemSequenceItem();
                treatmentSessionBeamSequenceItem.Dataset = sequenceDataset;
                treatmentSessionBeamSequence.AddSequenceItem(treatmentSessionBeamSequenceItem);
            }
            // The sequence is added even when every beam was skipped, leaving it empty.
            dcmDataset.AddItem(treatmentSessionBeamSequence);
        }

        /// <summary>
        /// Subtracts the origin from the point, flips the sign of the second and third axes, then
        /// adds 100 to each; e.g. point 10,20,30 with origin 0,0,0 gives 110, 80, 70. TPS2IEC
        /// expects these offset values and subtracts them from 100 again.
        /// </summary>
        public double[] DCMtoTPS(double lat, double lng, double vrt, double fameoriginlat, double fameoriginlng, double fameoriginvrt)
        {
            double[] output = new double[3];

            //机头坐标系->摆位坐标系  （lat,lng,vrt）-> (lat,-lng,-vrt)
            double x = lat - fameoriginlat;
            double y = lng - fameoriginlng;
            double z = vrt - fameoriginvrt;
            y = -y;
            z = -z;

            //所有都向正向偏移100将所有值都变成正数
            x = x + 100;
            y = y + 100;
            z = z + 100;
            output[0] = x;
            output[1] = y;
            output[2] = z;

            return output;

        }

        /// <summary>
        /// Turns DCMtoTPS output plus a tilt in degrees into the three table-top fields. The tilt
        /// enters as 90 minus it, in radians; at exactly 90 degrees that is 0, c becomes 0 and both
        /// correction terms drop out. Worked case: 100,100,100 with tilt 0 gives Latitude 0, d
        /// 79.5, b 0, Longitude about 1074.5 and Vertical about -79.5.
        /// </summary>
        public void TPS2IEC(double lat, double lng, double vrt, double InclineAngle)
        {
            double InclineAngle1 = (90.0 - InclineAngle) * Math.PI / 180.0;
            int c = 1;
            if (InclineAngle1 == 0)
            {
                c = 0;
            }
            Latitude = 100.0 - lat;
            // d is the length of the pair (100 - vrt + 79.5, 100 - lng) and b is the arctangent of
            // (lng - 100) over the first term; the tilt is added to b before projecting back with
            // cosine and sine.
            double d = Math.Sqrt((100.0 - vrt + 79.5) * (100.0 - vrt + 79.5) + (100.0 - lng) * (100.0 - lng));
            double b = Math.Atan((lng - 100.0) / (100.0 - vrt + 79.5));
            Longitude = 995.0 - (100.0 - vrt) - (d * Math.Cos(b + InclineAngle1) - (100.0 - vrt + 79.5)) * c;
            Vertical = 100.0 - lng - (Math.Sin(b + InclineAngle1) * d - (lng - 100.0)) * c;
        }

        // LPS --> VRH
        private int Dicom2IEC(ref double x, ref double y, ref double z)
        {
            // Rotates in place: (x, y, z) becomes (x, z, -y), e.g. 1,2,3 becomes 1,3,-2; x is left
            // alone and the return value is always 0.
            double temp = 0.0;
            temp = y;
            y = z;
            z = -temp;
            return 0;
        }

        /// <summary>
        /// Converts degrees to radians, e.g. 180 gives π; in this class it is only called with 0.
        /// </summary>
        private double Degree2Radian(double degree)
        {
            return (Math.PI / 180) * degree;
        }




    }
}
