using System;
using System.Collections.Generic;
using System.Linq;
using Dicom.Data;
using TORVORO.Common;
using Dicom.OUR;
using Dicom;

namespace TORVORO.OIS
{
    /// <summary>
    /// Reads an RT plan dataset and appends one BeamPlanLinac per beam to the shared config. All
    /// work happens in the constructor.
    /// </summary>
    public class ReadBeamPlanLinacDataHelper
    {
 
        public ReadBeamPlanLinacDataHelper(DcmDataset dcmDataset, ref DicomDataSetConfig dicomDataSetConfig)
        {
            // A plan without a beam sequence reads as one with no beams.
            DcmItemSequence dcmItemSequence = (DcmItemSequence)dcmDataset.GetItem(DicomTags.BeamSequence) ?? new DcmItemSequence(DicomTags.BeamSequence);
            // Beams are ordered by treatment delivery type as a string, descending, so the order
            // of beams in the config follows that text and not the beam numbers.
            IList<DcmItemSequenceItem> items
                    = dcmItemSequence.SequenceItems.OrderByDescending(x => x.Dataset.GetElement(DicomTags.TreatmentDeliveryType).GetValueString()).ToList();
            // The dataset's own beam sequence is rewritten in the sorted order, so later readers
            // of the same dataset also see the sorted order.
            dcmItemSequence.SequenceItems.Clear();
            foreach (var item in items)
            {
                dcmItemSequence.AddSequenceItem(item);
            }
            if (dcmItemSequence != null && dcmItemSequence.SequenceItems.Any())
            {
                for (int i = 0; i < dcmItemSequence.SequenceItems.Count; i++)
                {
                    DcmItemSequenceItem row1 = dcmItemSequence.SequenceItems[i];
                    BeamPlanLinac bm = new BeamPlanLinac();
                    if (row1.Dataset.Contains(DicomTags.SourceAxisDistance))
                    {
                        bm.SourceAxisDistance = row1.Dataset.GetElement(DicomTags.SourceAxisDistance).GetValueString();
                    }                   
                    if (row1.Dataset.Contains(DicomTags.ImageMethod))
                    {
                        String imageMethod= row1.Dataset.GetElement(DicomTags.ImageMethod).GetValueString();
                        bm.ExtendedSetupInterface= XmlConvert.DeserializeObject<BeamExtendedSetupInterface> (imageMethod);     
                    }
                    // With no ImageMethod, every part of the extended setup interface is created
                    // empty, so later code can read them without checking for null.
                    if (!row1.Dataset.Contains(DicomTags.ImageMethod))
                    {
                        bm.ExtendedSetupInterface = new BeamExtendedSetupInterface();
                        bm.ExtendedSetupInterface.PatientOrigin = new PatientOrigin();
                        bm.ExtendedSetupInterface.Protocol = new IGSProtocol();
                        bm.ExtendedSetupInterface.RealTimeImageProtocol = new RealTimeImageProtocol();
                        bm.ExtendedSetupInterface.TreatmentInfo = new TreatmentInfo();
                    }
                    
                    if (row1.Dataset.Contains(DicomTags.InclineAngle))
                    {
                        bm.InclineAngle =row1.Dataset.GetElement(DicomTags.InclineAngle).GetValueString();
                    }
                    bm.ReferencedBeamNumber = row1.Dataset.GetElement(DicomTags.BeamNumber).GetValueString();
                    bm.BeamName = row1.Dataset.GetElement(DicomTags.BeamName).GetValueString();
                    if (row1.Dataset.Contains(DicomTags.ManufacturersModelName))
                    {
                        bm.ManufacturersModelName = row1.Dataset.GetElement(DicomTags.ManufacturersModelName).GetValueString();
                    }                    
                    if (row1.Dataset.Contains(DicomTags.BeamType))
                    {
                        bm.BeamType = row1.Dataset.GetElement(DicomTags.BeamType).GetValueString();
                    }
                    else
                    {
                        // A beam with no BeamType tag is treated as STATIC.
                        bm.BeamType = "STATIC";
                    }
                    bm.RadiationType = row1.Dataset.GetElement(DicomTags.RadiationType).GetValueString();
                   

                   
                    bm.TreatmentDeliveryType = row1.Dataset.GetElement(DicomTags.TreatmentDeliveryType).GetValueString();
                    bm.NumberOfControlPoints=row1.Dataset.GetElement(DicomTags.NumberOfControlPoints).GetValueString();
                    bm.BeamNumber = row1.Dataset.GetElement(DicomTags.BeamNumber).GetValueString();
                    bm.FinalCumulativeMetersetWeight=Convert.ToDouble(row1.Dataset.GetElement(DicomTags.FinalCumulativeMetersetWeight).GetValueString());

                    // This must run before TreatmentVolume is copied from
                    // SpecifiedPrimaryMeterset. It is the only shown step that sets the meterset,
                    // and only when the fraction group references this beam number.
                    ReadFractionElement(ref bm, dcmDataset, bm.BeamNumber, ref dicomDataSetConfig);

                    if (row1.Dataset.Contains(DicomTags.ReferencedToleranceTableNumber))
                    {
                        bm.ReferencedToleranceTableNumber = row1.Dataset.GetElement(DicomTags.ReferencedToleranceTableNumber).GetValueString();
                    }
                    GetToleranceTable(ref bm, dcmDataset, bm.ReferencedToleranceTableNumber, ref dicomDataSetConfig);

                    GeFameOrigin(ref bm, dcmDataset, row1.Dataset.GetElement(DicomTags.ReferencedPatientSetupNumber).GetValueString());

                    // TreatmentVolume holds the beam meterset. Each control point scales it by its
                    // cumulative weight.
                    bm.TreatmentVolume = bm.SpecifiedPrimaryMeterset;

                    DcmItemSequence dcm2 = (DcmItemSequence)row1.Dataset.GetItem(DicomTags.ControlPointSequence);
                    if (dcm2 != null && dcm2.SequenceItems.Any())
                    {
                        for (int j = 0; j < dcm2.SequenceItems.Count; j++)
                        {
                            DcmDataset row = dcm2.SequenceItems[j].Dataset;
                            AnglePlanContentInfoLinac angle = new AnglePlanContentInfoLinac();
                            if (row.Contains(DicomTags.GantryAngle))
                            {
                                angle.GantryAngle =Convert.ToDouble( row.GetElement(DicomTags.GantryAngle).GetValueString());
                            }
                            else
                            {
                                // When a control point omits the gantry angle, the first control
                                // point's angle is reused. If the first one lacks it too, this
                                // throws.
                                angle.GantryAngle =Convert.ToDouble( dcm2.SequenceItems[0].Dataset.GetElement(DicomTags.GantryAngle).GetValueString());
                            }
                            if (row.Contains(DicomTags.PatientSupportAngle))
                            {
                                angle.PatientSupportAngle =Convert.ToDouble( row.GetElement(DicomTags.PatientSupportAngle).GetValueString());
                            }                            
                            else
                            {
                                angle.PatientSupportAngle = Convert.ToDouble(dcm2.SequenceItems[0].Dataset.GetElement(DicomTags.PatientSupportAngle).GetValueString());
                            }

                            angle.CumulativeMetersetWeight =Convert.ToDouble( row.GetElement(DicomTags.CumulativeMetersetWeight).GetValueString());
                            // This gives the meterset delivered up to this point, rounded to 5
                            // places. For example, a meterset of 200 with a weight of 0.25 gives
                            // 50.
                            angle.TreatmentVolume = Math.Round(bm.TreatmentVolume * angle.CumulativeMetersetWeight, 5);
                            // Dose rate, energy, isocenter and limiting-device angle and direction
                            // are always taken from the first control point, never from the
                            // current one.
                            if (dcm2.SequenceItems[0].Dataset.Contains(DicomTags.DoseRateSet))
                            {
                                angle.DoseRateSet =Convert.ToDouble( dcm2.SequenceItems[0].Dataset.GetElement(DicomTags.DoseRateSet).GetValueString());
                            }
                            else
                            {
                                // 300 is used when the first control point has no dose rate.
                                angle.DoseRateSet = 300;
                            }
                            if (dcm2.SequenceItems[0].Dataset.Contains(DicomTags.IsocenterPosition))
                            {
                                // This is reassigned on every control point with the same
                                // first-point value.
                                bm.IsocenterPosition = dcm2.SequenceItems[0].Dataset.GetElement(DicomTags.IsocenterPosition).GetValueString();                               
                            }
                            // An empty energy string gives 0, not a parse failure.
                            angle.NominalBeamEnergy = dcm2.SequenceItems[0].Dataset.GetElement(DicomTags.NominalBeamEnergy).GetValueString() == "" ? 0 : Double.Parse(dcm2.SequenceItems[0].Dataset.GetElement(DicomTags.NominalBeamEnergy).GetValueString());
                            // Any radiation type other than PHOTON is labelled MEV.
                            angle.NominalBeamEnergyUnit = bm.RadiationType == "PHOTON" ? "MV" : "MEV";

                            DcmItemSequence dcm3 = (DcmItemSequence)row.GetItem(DicomTags.BeamLimitingDevicePositionSequence);
                            if (dcm3 != null && dcm3.SequenceItems.Any())
                            {
                                foreach (var row2 in dcm3.SequenceItems)
                                {
                                    BeamLimitingDevicePositionSequence beam = new BeamLimitingDevicePositionSequence();
                                    beam.RTBeamLimitingDeviceType = row2.Dataset.GetElement(DicomTags.RTBeamLimitingDeviceType).GetValueString();
                                    beam.LeafJawPositions = row2.Dataset.GetElement(DicomTags.LeafJawPositions).GetValueString();
                                    angle.beamLimitingDevicePositionSequence.Add(beam);
                                }
                            }
                            if (row.Contains(DicomTags.GantryRotationDirection))
                            {
                                angle.GantryRotationDirection = row.GetElement(DicomTags.GantryRotationDirection).GetValueString();
                            }

                            angle.BeamLimitingDeviceAngle =double.Parse( dcm2.SequenceItems[0].Dataset.GetElement(DicomTags.BeamLimitingDeviceAngle).GetValueString());


                            angle.BeamLimitingDeviceRotationDirection = dcm2.SequenceItems[0].Dataset.GetElement(DicomTags.BeamLimitingDeviceRotationDirection).GetValueString();                           

                            bm.angleContentSequenceLinac.Add(angle);

                        }
                    }
                    dicomDataSetConfig.beamPlanLinacSequence.Add(bm);
                }
            }
        }

      


        /// <summary>
        /// Records fraction group data from the first fraction group only, and sets the beam's
        /// meterset from the referenced beam entry that matches beamNumber.
        /// </summary>
        public void ReadFractionElement(ref BeamPlanLinac bm, DcmDataset dcmDataset, string beamNumber, ref DicomDataSetConfig dicomDataSetConfig)
        {
            DcmItemSequence dcm = (DcmItemSequence)dcmDataset.GetItem(DicomTags.FractionGroupSequence);
            if (dcm != null && dcm.SequenceItems.Any())
            {
                DcmDataset dataset = dcm.SequenceItems[0].Dataset;
                // This overwrites the plan-wide values once for every beam. Only the first group's
                // values survive.
                dicomDataSetConfig.otherContentInfo.FractionGroupNumber = dataset.GetElement(DicomTags.FractionGroupNumber).GetValueString();
                dicomDataSetConfig.otherContentInfo.ReferencedFractionNumber =dataset.GetElement(DicomTags.NumberOfFractionsPlanned).GetValueString();
                DcmItemSequence dcm2 = (DcmItemSequence)dataset.GetItem(DicomTags.ReferencedBeamSequence);
                if (dcm2 != null && dcm2.SequenceItems.Any())
                {
                    foreach (var row in dcm2.SequenceItems)
                    {
                        // Only the first matching entry is used.
                        if (row.Dataset.GetElement(DicomTags.ReferencedBeamNumber).GetValueString() == beamNumber)
                        {
                            bm.SpecifiedPrimaryMeterset = Convert.ToDouble(row.Dataset.GetElement(DicomTags.BeamMeterset).GetValueString());
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the beam's gantry angle tolerance from the matching plan table. If no table matches
        /// or there are no tables, the local default is used.
        /// </summary>
        public void GetToleranceTable(ref BeamPlanLinac bm, DcmDataset dcmDataset, string beamReferencedToleranceTableNumber, ref DicomDataSetConfig dicomDataSetConfig)
        {
            if (dcmDataset.Contains(DicomTags.ToleranceTableSequence))
            {
                DcmItemSequence dcm = (DcmItemSequence)dcmDataset.GetItem(DicomTags.ToleranceTableSequence);
                foreach (var row in dcm.SequenceItems)
                {
                    if (row.Dataset.GetElement(DicomTags.ToleranceTableNumber).GetValueString() == beamReferencedToleranceTableNumber)
                    {
                        double tableAngleTolerance = Convert.ToDouble(row.Dataset.GetElement(DicomTags.GantryAngleTolerance).GetValueString());
                        // Values outside the local Min..Max range fall back to the local default.
                        // For example, with a range of 0..5 and a default of 1, a value of 7
                        // becomes 1.
                        if (tableAngleTolerance>dicomDataSetConfig.localToleranceTable.GantryAngleTolerance.Max || tableAngleTolerance<dicomDataSetConfig.localToleranceTable.GantryAngleTolerance.Min)
                        {
                            tableAngleTolerance = dicomDataSetConfig.localToleranceTable.GantryAngleTolerance.Default;
                        }
                        bm.toleranceTable = new ToleranceTable();
                        bm.toleranceTable.GantryAngleTolerance = tableAngleTolerance;
                        return;
                    }
                }
                bm.toleranceTable = new ToleranceTable();
                bm.toleranceTable.GantryAngleTolerance = dicomDataSetConfig.localToleranceTable.GantryAngleTolerance.Default;
            }
            else
            {
                bm.toleranceTable = new ToleranceTable();
                bm.toleranceTable.GantryAngleTolerance = dicomDataSetConfig.localToleranceTable.GantryAngleTolerance.Default;
            }
        }
        /// <summary>
        /// The setup item numbered patientnumber supplies the value when it carries the private
        /// origin tag.
        /// </summary>
        public void GeFameOrigin(ref BeamPlanLinac bm, DcmDataset dcmDataset, string patientnumber)
        {             
            if (dcmDataset.Contains(DicomTags.PatientSetupSequence))
            {
                DcmItemSequence dcm = (DcmItemSequence)dcmDataset.GetItem(DicomTags.PatientSetupSequence);
                foreach (var row in dcm.SequenceItems)
                {                    
                    if (row.Dataset.GetElement(DicomTags.PatientSetupNumber).GetValueString() == patientnumber && DicomPrivateTag.IsExistPrivateTag(row.Dataset, 0x300B, 0x1080))
                    {
                        // The private tag value is decoded as GB2312.
                        bm.FameOrigin = DicomPrivateTag.GetPrivateTagValueString(row.Dataset, 0x300B, 0x1080, "GB2312");
                        break;
                    }
                }
            }
        }
    }
}
