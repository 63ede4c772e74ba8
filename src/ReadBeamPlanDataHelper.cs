/*
 * Converts the beam sequence of a DICOM dataset into BeamPlan objects and appends them to the
 * config's beamPlanSequence, doing all the work inside the constructor. For each beam item, the
 * constructor copies standard and private tags. It then calls ReadFractionElement to take the
 * beam's meterset from the first fraction group, GetToleranceTable to choose a gantry angle
 * tolerance, and GeFameOrigin to read an origin value from the matching patient setup. Finally it
 * turns control points 0 and 1 into two angle entries. ReadFractionElement must run before the
 * control points are read, because the beam time is multiplied by the meterset it sets. The
 * dataset's own beam sequence is reordered in place.
 */
using System.Linq;
using TORVORO.Common;
using Dicom.OUR;
using Dicom.Data;
using Dicom;

namespace TORVORO.OIS
{
    public class ReadBeamPlanDataHelper
    {
        /// <summary>
        /// 私有标签组号
        /// </summary>
        private const short PrivateIdentificationCode = 0x300B;
        /// <summary>
        /// This constant and the five below are element numbers inside group
        /// PrivateIdentificationCode. Each is always passed to DicomPrivateTag together with that
        /// group.
        /// </summary>
        private const short PrivateCreatorTag = 0x0010;
        private const short SwitchingStartAngleTag = 0x1011;
        private const short SwitchingStopAngleTag = 0x1012;
        private const short ClearanceLevel5Tag = 0x1015;
        private const short SwitchingEnableTag = 0x1035;
        private const short FameOriginTag = 0x1080;
        /// <summary>
        /// Every private tag value read in this class is decoded with this encoding name.
        /// </summary>
        private const string PrivateTagEncoding = "GB2312";

        /// <summary>
        /// Builds one BeamPlan per beam item and appends it to dicomDataSetConfig.beamPlanSequence;
        /// a dataset without a beam sequence adds none.
        /// </summary>
        public ReadBeamPlanDataHelper(DcmDataset dcmDataset, ref DicomDataSetConfig dicomDataSetConfig)
        {
            // If the beam sequence is absent, an empty sequence is used instead, so the loop below
            // adds no beam plans.
            DcmItemSequence beamSequence = dcmDataset.GetItem(DicomTags.BeamSequence) as DcmItemSequence ?? new DcmItemSequence(DicomTags.BeamSequence);
            // Beams are ordered by TreatmentDeliveryType, descending, using the default string
            // comparer. For example, an item marked TREATMENT comes before one marked SETUP,
            // because T sorts after S.
            var sortedItems = beamSequence.SequenceItems.OrderByDescending(x => x.Dataset.GetElement(DicomTags.TreatmentDeliveryType).GetValueString()).ToList();
            // The sorted list is written back into the dataset's own sequence. The caller's
            // dataset keeps the new order, and the index loop below walks it.
            beamSequence.SequenceItems.Clear();
            foreach (var sortedItem in sortedItems)
            {
                beamSequence.AddSequenceItem(sortedItem);
            }
            if (beamSequence != null && beamSequence.SequenceItems.Any())
            {
                for (int i = 0; i < beamSequence.SequenceItems.Count; i++)
                {
                    var item = beamSequence.SequenceItems[i];
                    // Fresh objects are created for each beam. The two angle entries stand for
                    // control points 0 and 1, and both are appended even when there are no control
                    // points, in which case they keep their default values.
                    BeamPlan beamPlanSeq = new BeamPlan();
                    AnglePlanContentInfo anglePlanContentInfo1 = new AnglePlanContentInfo();
                    AnglePlanContentInfo anglePlanContentInfo2 = new AnglePlanContentInfo();
                    #region 机头扫描参数
                    // Optional tags are copied as raw strings only when present; an absent tag
                    // leaves the BeamPlan default untouched.
                    if (item.Dataset.Contains(DicomTags.SourceAxisDistance))
                    {
                        beamPlanSeq.SourceAxisDistance = item.Dataset.GetElement(DicomTags.SourceAxisDistance).GetValueString();
                    }
                    if (item.Dataset.Contains(DicomTags.SwingAngle))
                    {
                        beamPlanSeq.SwingAngle = item.Dataset.GetElement(DicomTags.SwingAngle).GetValueString();
                    }
                    if (item.Dataset.Contains(DicomTags.CollisionCheck))
                    {
                        beamPlanSeq.CollisionCheck = item.Dataset.GetElement(DicomTags.CollisionCheck).GetValueString();
                    }
                    if (item.Dataset.Contains(DicomTags.CollimatorDiameter))
                    {
                        beamPlanSeq.CollimatorDiameter = item.Dataset.GetElement(DicomTags.CollimatorDiameter).GetValueString();
                    }
                    if (item.Dataset.Contains(DicomTags.ImageMethod))
                    {
                        // This tag carries an XML document, which XmlConvert deserializes into the
                        // beam's extended setup settings.
                        string xmlAll = item.Dataset.GetElement(DicomTags.ImageMethod).GetValueString();
                        beamPlanSeq.ExtendedSetupInterface = XmlConvert.DeserializeObject<BeamExtendedSetupInterface>(xmlAll);
                    }
                    else
                    {
                        // When the tag is absent, an empty settings object is built with all four
                        // of its parts created, so none of them is null.
                        beamPlanSeq.ExtendedSetupInterface = new BeamExtendedSetupInterface();
                        beamPlanSeq.ExtendedSetupInterface.PatientOrigin = new PatientOrigin();
                        beamPlanSeq.ExtendedSetupInterface.Protocol = new IGSProtocol();
                        beamPlanSeq.ExtendedSetupInterface.RealTimeImageProtocol = new RealTimeImageProtocol();
                        beamPlanSeq.ExtendedSetupInterface.TreatmentInfo = new TreatmentInfo();
                    }
                    if (item.Dataset.Contains(DicomTags.InclineAngle))
                    {
                        beamPlanSeq.InclineAngle = item.Dataset.GetElement(DicomTags.InclineAngle).GetValueString();
                    }
                    if (item.Dataset.Contains(DicomTags.CollimatorDiameter1))
                    {
                        beamPlanSeq.CollimatorDiameter1 = item.Dataset.GetElement(DicomTags.CollimatorDiameter1).GetValueString();
                    }
                    #endregion
                    #region 束线
                    // BeamNumber, BeamName, RadiationType, TreatmentDeliveryType,
                    // NumberOfControlPoints and FinalCumulativeMetersetWeight are read without a
                    // Contains check, so each beam item must carry them. BeamNumber is stored
                    // twice, here and as BeamNumber below.
                    beamPlanSeq.ReferencedBeamNumber = item.Dataset.GetElement(DicomTags.BeamNumber).GetValueString();
                    beamPlanSeq.BeamName = item.Dataset.GetElement(DicomTags.BeamName).GetValueString();
                    if (item.Dataset.Contains(DicomTags.ManufacturersModelName))
                    {
                        beamPlanSeq.ManufacturersModelName = item.Dataset.GetElement(DicomTags.ManufacturersModelName).GetValueString();
                    }
                    if (item.Dataset.Contains(DicomTags.BeamType))
                    {
                        beamPlanSeq.BeamType = item.Dataset.GetElement(DicomTags.BeamType).GetValueString();                        
                    }
                    else
                    {
                        // Beams without a BeamType tag are treated as STATIC.
                        beamPlanSeq.BeamType = "STATIC";
                    }
                    // Private values are looked up in group PrivateIdentificationCode and assigned
                    // only when the tag exists; otherwise the BeamPlan default stays.
                    if (DicomPrivateTag.IsExistPrivateTag(item.Dataset, PrivateIdentificationCode, PrivateCreatorTag))
                    {
                        beamPlanSeq.PrivateCreator = DicomPrivateTag.GetPrivateTagValueString(item.Dataset,
                            PrivateIdentificationCode, PrivateCreatorTag, PrivateTagEncoding);
                    }
                    if (DicomPrivateTag.IsExistPrivateTag(item.Dataset, PrivateIdentificationCode, SwitchingStartAngleTag))
                    {
                        beamPlanSeq.SwitchingStartAngle = DicomPrivateTag.GetPrivateTagValueString(item.Dataset,
                            PrivateIdentificationCode, SwitchingStartAngleTag, PrivateTagEncoding);
                    }
                    if (DicomPrivateTag.IsExistPrivateTag(item.Dataset, PrivateIdentificationCode, SwitchingStopAngleTag))
                    {
                        beamPlanSeq.SwitchingStopAngle = DicomPrivateTag.GetPrivateTagValueString(item.Dataset,
                            PrivateIdentificationCode, SwitchingStopAngleTag, PrivateTagEncoding);
                    }
                    if (DicomPrivateTag.IsExistPrivateTag(item.Dataset, PrivateIdentificationCode, ClearanceLevel5Tag))
                    {
                        beamPlanSeq.ClearanceLevel5 = DicomPrivateTag.GetPrivateTagValueString(item.Dataset,
                            PrivateIdentificationCode, ClearanceLevel5Tag, PrivateTagEncoding);
                    }
                    if (DicomPrivateTag.IsExistPrivateTag(item.Dataset, PrivateIdentificationCode, SwitchingEnableTag))
                    {
                        beamPlanSeq.SwitchingEnable = DicomPrivateTag.GetPrivateTagValueString(item.Dataset,
                            PrivateIdentificationCode, SwitchingEnableTag, PrivateTagEncoding);
                    }
                    beamPlanSeq.RadiationType = item.Dataset.GetElement(DicomTags.RadiationType).GetValueString();
                    if (item.Dataset.Contains(DicomTags.RadiationSourceType))
                    {
                        beamPlanSeq.BeamEnergyType = item.Dataset.GetElement(DicomTags.RadiationSourceType).GetValueString();
                    }

                    if (item.Dataset.Contains(DicomTags.FixationDevicePitchAngle))
                    {
                        beamPlanSeq.FixationDevicePitchAngle = item.Dataset.GetElement(DicomTags.FixationDevicePitchAngle).GetValueString();
                    }
                    beamPlanSeq.TreatmentDeliveryType = item.Dataset.GetElement(DicomTags.TreatmentDeliveryType).GetValueString();
                    beamPlanSeq.NumberOfControlPoints = item.Dataset.GetElement(DicomTags.NumberOfControlPoints).GetValueString();
                    beamPlanSeq.BeamNumber = item.Dataset.GetElement(DicomTags.BeamNumber).GetValueString();
                    // This tag is optional. When it is absent, GetToleranceTable receives whatever
                    // default ReferencedToleranceTableNumber already holds.
                    if (item.Dataset.Contains(DicomTags.ReferencedToleranceTableNumber))
                    {
                        beamPlanSeq.ReferencedToleranceTableNumber = item.Dataset.GetElement(DicomTags.ReferencedToleranceTableNumber).GetValueString();
                    }
                    beamPlanSeq.FinalCumulativeMetersetWeight = System.Convert.ToDouble(item.Dataset.GetElement(DicomTags.FinalCumulativeMetersetWeight).GetValueString());
                    #endregion
                    #region 计划
                    // This call must come before the control point block, because it sets
                    // SpecifiedPrimaryMeterset, which Time is multiplied by.
                    ReadFractionElement(ref beamPlanSeq, dcmDataset, beamPlanSeq.BeamNumber, ref dicomDataSetConfig);
                    #endregion
                    #region 公差表元素
                    GetToleranceTable(ref beamPlanSeq, dcmDataset, beamPlanSeq.ReferencedToleranceTableNumber, ref dicomDataSetConfig);
                    #endregion
                    #region 获取Fame位置
                    // ReferencedPatientSetupNumber is read as required; GeFameOrigin matches it to
                    // the patient setup's number.
                    GeFameOrigin(ref beamPlanSeq, dcmDataset, item.Dataset.GetElement(DicomTags.ReferencedPatientSetupNumber).GetValueString());
                    #endregion
                    #region 控制点
                    DcmItemSequence controlPointSequence = item.Dataset.GetItem(DicomTags.ControlPointSequence) as DcmItemSequence;
                    if (controlPointSequence != null && controlPointSequence.SequenceItems.Any())
                    {
                        // Time is the cumulative meterset weight at control point 1 multiplied by
                        // the beam meterset. For example, weight 1.0 with meterset 200 gives 200,
                        // and weight 0.5 gives 100. Items 0 and 1 are both read here, so the beam
                        // needs at least two control points.
                        beamPlanSeq.Time = System.Convert.ToDouble(controlPointSequence.SequenceItems[1].Dataset.GetElement(DicomTags.CumulativeMetersetWeight).GetValueString()) * beamPlanSeq.SpecifiedPrimaryMeterset;
                        beamPlanSeq.Angle1 = System.Convert.ToDouble(controlPointSequence.SequenceItems[0].Dataset.GetElement(DicomTags.GantryAngle).GetValueString());
                        // If control point 1 has no gantry angle, Angle2 repeats the angle from
                        // control point 0.
                        if (controlPointSequence.SequenceItems[1].Dataset.Contains(DicomTags.GantryAngle))
                        {
                            beamPlanSeq.Angle2 = System.Convert.ToDouble(controlPointSequence.SequenceItems[1].Dataset.GetElement(DicomTags.GantryAngle).GetValueString());
                        }
                        else
                        {
                            beamPlanSeq.Angle2 = System.Convert.ToDouble(controlPointSequence.SequenceItems[0].Dataset.GetElement(DicomTags.GantryAngle).GetValueString());
                        }
                        // Couch angle, energy, rotation direction and dose rate all come from
                        // control point 0 for both entries. Only gantry angle and cumulative
                        // weight differ between the two.
                        if (controlPointSequence.SequenceItems[0].Dataset.Contains(DicomTags.PatientSupportAngle))
                        {
                            anglePlanContentInfo1.PatientSupportAngle = System.Convert.ToDouble(controlPointSequence.SequenceItems[0].Dataset.GetElement(DicomTags.PatientSupportAngle).GetValueString());
                            anglePlanContentInfo2.PatientSupportAngle = System.Convert.ToDouble(controlPointSequence.SequenceItems[0].Dataset.GetElement(DicomTags.PatientSupportAngle).GetValueString());
                        }
                        if (controlPointSequence.SequenceItems[0].Dataset.Contains(DicomTags.IsocenterPosition))
                        {
                            beamPlanSeq.IsocenterPosition = controlPointSequence.SequenceItems[0].Dataset.GetElement(DicomTags.IsocenterPosition).GetValueString();
                        }
                        anglePlanContentInfo1.GantryAngle = beamPlanSeq.Angle1;
                        anglePlanContentInfo2.GantryAngle = beamPlanSeq.Angle2;

                        // Each entry keeps its own control point's cumulative weight; for example,
                        // 0 for the first and 1 for the second when the beam is delivered in full
                        // between them.
                        anglePlanContentInfo1.CumulativeMetersetWeight =
                            System.Convert.ToDouble(controlPointSequence.SequenceItems[0].Dataset.GetElement(DicomTags.CumulativeMetersetWeight).GetValueString());
                        anglePlanContentInfo2.CumulativeMetersetWeight =
                            System.Convert.ToDouble(controlPointSequence.SequenceItems[1].Dataset.GetElement(DicomTags.CumulativeMetersetWeight).GetValueString());
                        anglePlanContentInfo1.NominalBeamEnergy = double.Parse(controlPointSequence.SequenceItems[0].Dataset.GetElement(DicomTags.NominalBeamEnergy).GetValueString());
                        anglePlanContentInfo2.NominalBeamEnergy = double.Parse(controlPointSequence.SequenceItems[0].Dataset.GetElement(DicomTags.NominalBeamEnergy).GetValueString());
                        // PHOTON gives the unit MV; any other radiation type gives MEV.
                        anglePlanContentInfo1.NominalBeamEnergyUnit = beamPlanSeq.RadiationType == "PHOTON" ? "MV" : "MEV";
                        anglePlanContentInfo2.NominalBeamEnergyUnit = beamPlanSeq.RadiationType == "PHOTON" ? "MV" : "MEV";
                        anglePlanContentInfo1.GantryRotationDirection =
                            controlPointSequence.SequenceItems[0].Dataset.GetElement(DicomTags.GantryRotationDirection).GetValueString();
                        anglePlanContentInfo2.GantryRotationDirection =
                            controlPointSequence.SequenceItems[0].Dataset.GetElement(DicomTags.GantryRotationDirection).GetValueString();

                        if (controlPointSequence.SequenceItems[0].Dataset.Contains(DicomTags.DoseRateSet))
                        {
                            anglePlanContentInfo1.DoseRateSet =
                                System.Convert.ToDouble(controlPointSequence.SequenceItems[0].Dataset.GetElement(DicomTags.DoseRateSet).GetValueString());
                            anglePlanContentInfo2.DoseRateSet =
                                System.Convert.ToDouble(controlPointSequence.SequenceItems[0].Dataset.GetElement(DicomTags.DoseRateSet).GetValueString());
                        }
                        else
                        {
                            // When control point 0 has no DoseRateSet, both entries fall back to
                            // 300.
                            anglePlanContentInfo1.DoseRateSet = 300;
                            anglePlanContentInfo2.DoseRateSet = 300;
                        }
                    }
                    beamPlanSeq.angleContentSequence.Add(anglePlanContentInfo1);
                    beamPlanSeq.angleContentSequence.Add(anglePlanContentInfo2);
                    #endregion
                    // Plans are appended in the sorted beam order set above.
                    dicomDataSetConfig.beamPlanSequence.Add(beamPlanSeq);
                }
            }
        }
        /// <summary>
        /// 读取计划
        /// </summary>
        /// <param name="bm"></param>
        /// <param name="dcmDataset"></param>
        /// <param name="beamNumber"></param>
        /// <param name="dicomDataSetConfig"></param>
        public void ReadFractionElement(ref BeamPlan bm, DcmDataset dcmDataset, string beamNumber, ref DicomDataSetConfig dicomDataSetConfig)
        {
            //计划元素
            DcmItemSequence fractionGroupSequence = dcmDataset.GetItem(DicomTags.FractionGroupSequence) as DcmItemSequence;
            // Only the first fraction group is used. Its group number and planned fraction count
            // are written to otherContentInfo on every call, so each beam rewrites the same
            // values.
            if (fractionGroupSequence != null && fractionGroupSequence.SequenceItems.Any())
            {
                DcmDataset itemDcmDataset = fractionGroupSequence.SequenceItems[0].Dataset;
                dicomDataSetConfig.otherContentInfo.FractionGroupNumber = itemDcmDataset.GetElement(DicomTags.FractionGroupNumber).GetValueString();
                dicomDataSetConfig.otherContentInfo.ReferencedFractionNumber = itemDcmDataset.GetElement(DicomTags.NumberOfFractionsPlanned).GetValueString();
                DcmItemSequence referencedBeamSequence = itemDcmDataset.GetItem(DicomTags.ReferencedBeamSequence) as DcmItemSequence;
                if (referencedBeamSequence != null && referencedBeamSequence.SequenceItems.Any())
                {
                    // The first referenced beam whose number matches as a string sets
                    // SpecifiedPrimaryMeterset. Because the comparison is on strings, "1" does not
                    // match "01". If nothing matches, the meterset keeps its previous value.
                    foreach (var bbm in referencedBeamSequence.SequenceItems)
                    {
                        if (bbm.Dataset.GetElement(DicomTags.ReferencedBeamNumber).GetValueString() == beamNumber)
                        {
                            bm.SpecifiedPrimaryMeterset = System.Convert.ToDouble(bbm.Dataset.GetElement(DicomTags.BeamMeterset).GetValueString());
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 公差表元素
        /// </summary>
        /// <param name="bm"></param>
        /// <param name="dcmDataset"></param>
        /// <param name="beamReferencedToleranceTableNumber"></param>
        public void GetToleranceTable(ref BeamPlan bm, DcmDataset dcmDataset, string beamReferencedToleranceTableNumber, ref DicomDataSetConfig dicomDataSetConfig)
        {
            // There are three outcomes. A matching table supplies its gantry angle tolerance if
            // the value lies within the local Min..Max, and the local Default otherwise. A
            // sequence with no match yields the Default. No sequence at all yields 0.0.
            if (dcmDataset.Contains(DicomTags.ToleranceTableSequence))
            {
                DcmItemSequence toleranceTableSequence = dcmDataset.GetItem(DicomTags.ToleranceTableSequence) as DcmItemSequence;
                bool found = false;
                foreach (var tableSeq in toleranceTableSequence.SequenceItems)
                {
                    if (tableSeq.Dataset.GetElement(DicomTags.ToleranceTableNumber).GetValueString() == beamReferencedToleranceTableNumber)
                    {
                        double angleTolerance = System.Convert.ToDouble(tableSeq.Dataset.GetElement(DicomTags.GantryAngleTolerance).GetValueString());
                        // Example: with local Min 0, Max 1 and Default 0.5, a file value of 3
                        // becomes 0.5, while a value of exactly 1 is kept because both bounds are
                        // inclusive.
                        if (angleTolerance > dicomDataSetConfig.localToleranceTable.GantryAngleTolerance.Max
                            || angleTolerance < dicomDataSetConfig.localToleranceTable.GantryAngleTolerance.Min)
                        {
                            angleTolerance = dicomDataSetConfig.localToleranceTable.GantryAngleTolerance.Default;
                        }
                        bm.toleranceTable = new ToleranceTable();
                        bm.toleranceTable.GantryAngleTolerance = angleTolerance;
                        found = true;
                        break;
                    }
                }
                // Reached when no table number equals the beam's reference, including the case
                // where the sequence is empty.
                if (!found)
                {
                    bm.toleranceTable = new ToleranceTable();
                    bm.toleranceTable.GantryAngleTolerance = dicomDataSetConfig.localToleranceTable.GantryAngleTolerance.Default;
                }
            }
            else
            {
                //默认公差表
                bm.toleranceTable = new ToleranceTable();
                //机架角度偏差
                bm.toleranceTable.GantryAngleTolerance = 0.0;
            }
        }
        /// <summary>
        /// 获取Fame位置
        /// </summary>
        /// <param name="bm"></param>
        /// <param name="dcmDataset"></param>
        /// <param name="patientnumber"></param>
        public void GeFameOrigin(ref BeamPlan bm, DcmDataset dcmDataset, string patientnumber)
        {
            // Takes the patient setup item numbered patientnumber when it carries the private
            // origin tag; otherwise FameOrigin is left unchanged.
            if (dcmDataset.Contains(DicomTags.PatientSetupSequence))
            {
                DcmItemSequence patientSetupSequence = dcmDataset.GetItem(DicomTags.PatientSetupSequence) as DcmItemSequence;
                foreach (var PSS in patientSetupSequence.SequenceItems)
                {
                    // Both conditions must hold. A setup with the right number but no private tag
                    // is skipped and the search continues, so a later setup with the same number
                    // can still supply the value.
                    if (PSS.Dataset.GetElement(DicomTags.PatientSetupNumber).GetValueString() == patientnumber && DicomPrivateTag.IsExistPrivateTag(PSS.Dataset, PrivateIdentificationCode, FameOriginTag))
                    {
                        bm.FameOrigin = DicomPrivateTag.GetPrivateTagValueString(PSS.Dataset,
                            PrivateIdentificationCode, FameOriginTag, PrivateTagEncoding);
                        break;

                    }
                }
            }
        }

    }
}
