/*
 * Turns each beam of an RT plan dataset into a BeamPlanLinac and appends it to
 * dicomDataSetConfig.beamPlanLinacSequence. The constructor does all the work. It first re-sorts
 * the dataset's own beam sequence in place. It then copies each beam's fields and fills in dose,
 * tolerance and origin from the plan's fraction groups, tolerance tables and patient setups. Last,
 * it turns every control point into an AnglePlanContentInfoLinac entry. ReadFractionElement must
 * run before TreatmentVolume is copied from the meterset, because each control point scales that
 * value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dicom.Data;
using TORVORO.Common;
using Dicom.OUR;
using Dicom;

namespace TORVORO.OIS
{
    public class ReadBeamPlanLinacDataHelper
    {
 
        /// <summary>
        /// Reading is done entirely at construction; the instance keeps no state, and results go
        /// only into the config passed by ref and into the reordered beam sequence of dcmDataset.
        /// </summary>
        public ReadBeamPlanLinacDataHelper(DcmDataset dcmDataset, ref DicomDataSetConfig dicomDataSetConfig)
        {
            // A plan without a beam sequence reads as one with no beams.
            DcmItemSequence dcmItemSequence = (DcmItemSequence)dcmDataset.GetItem(DicomTags.BeamSequence) ?? new DcmItemSequence(DicomTags.BeamSequence);
            // Beams are ordered by the TreatmentDeliveryType text, descending, so "TREATMENT"
            // beams come before "SETUP" beams because T sorts after S. OrderByDescending is
            // stable, so beams with equal types keep their file order.
            IList<DcmItemSequenceItem> items
                    = dcmItemSequence.SequenceItems.OrderByDescending(x => x.Dataset.GetElement(DicomTags.TreatmentDeliveryType).GetValueString()).ToList();
            // Clearing and re-adding writes the sorted order back into the dataset itself, so any
            // later reader of the same dcmDataset sees the beams in this order, not the file's.
            dcmItemSequence.SequenceItems.Clear();
            foreach (var item in items)
            {
                dcmItemSequence.AddSequenceItem(item);
            }
            // The null test cannot fail here, because the null-coalescing read above always yields
            // a sequence; only the emptiness test matters.
            if (dcmItemSequence != null && dcmItemSequence.SequenceItems.Any())
            {
                for (int i = 0; i < dcmItemSequence.SequenceItems.Count; i++)
                {
                    DcmItemSequenceItem item = dcmItemSequence.SequenceItems[i];
                    BeamPlanLinac bm = new BeamPlanLinac();
                    if (item.Dataset.Contains(DicomTags.SourceAxisDistance))
                    {
                        bm.SourceAxisDistance = item.Dataset.GetElement(DicomTags.SourceAxisDistance).GetValueString();
                    }                   
                    if (item.Dataset.Contains(DicomTags.ImageMethod))
                    {
                        String imageMethod= item.Dataset.GetElement(DicomTags.ImageMethod).GetValueString();
                        // ImageMethod carries XML text, which is deserialized into the beam's
                        // extended setup interface.
                        bm.ExtendedSetupInterface= XmlConvert.DeserializeObject<BeamExtendedSetupInterface> (imageMethod);     
                    }
                    // Without ImageMethod, the beam gets an empty interface with its four parts
                    // created, so code reading PatientOrigin, Protocol, RealTimeImageProtocol or
                    // TreatmentInfo does not meet null there.
                    if (!item.Dataset.Contains(DicomTags.ImageMethod))
                    {
                        bm.ExtendedSetupInterface = new BeamExtendedSetupInterface();
                        bm.ExtendedSetupInterface.PatientOrigin = new PatientOrigin();
                        bm.ExtendedSetupInterface.Protocol = new IGSProtocol();
                        bm.ExtendedSetupInterface.RealTimeImageProtocol = new RealTimeImageProtocol();
                        bm.ExtendedSetupInterface.TreatmentInfo = new TreatmentInfo();
                    }
                    
                    if (item.Dataset.Contains(DicomTags.InclineAngle))
                    {
                        bm.InclineAngle =item.Dataset.GetElement(DicomTags.InclineAngle).GetValueString();
                    }
                    // ReferencedBeamNumber and BeamNumber (set below) both take the same
                    // BeamNumber element.
                    bm.ReferencedBeamNumber = item.Dataset.GetElement(DicomTags.BeamNumber).GetValueString();
                    bm.BeamName = item.Dataset.GetElement(DicomTags.BeamName).GetValueString();
                    if (item.Dataset.Contains(DicomTags.ManufacturersModelName))
                    {
                        bm.ManufacturersModelName = item.Dataset.GetElement(DicomTags.ManufacturersModelName).GetValueString();
                    }                    
                    if (item.Dataset.Contains(DicomTags.BeamType))
                    {
                        bm.BeamType = item.Dataset.GetElement(DicomTags.BeamType).GetValueString();
                    }
                    else
                    {
                        // A beam that has no BeamType element is treated as static.
                        bm.BeamType = "STATIC";
                    }
                    bm.RadiationType = item.Dataset.GetElement(DicomTags.RadiationType).GetValueString();
                   

                   
                    bm.TreatmentDeliveryType = item.Dataset.GetElement(DicomTags.TreatmentDeliveryType).GetValueString();
                    bm.NumberOfControlPoints=item.Dataset.GetElement(DicomTags.NumberOfControlPoints).GetValueString();
                    bm.BeamNumber = item.Dataset.GetElement(DicomTags.BeamNumber).GetValueString();
                    bm.FinalCumulativeMetersetWeight=Convert.ToDouble(item.Dataset.GetElement(DicomTags.FinalCumulativeMetersetWeight).GetValueString());

                    // This sets SpecifiedPrimaryMeterset, which TreatmentVolume copies below and
                    // every control point multiplies, so the call has to stay ahead of both.
                    ReadFractionElement(ref bm, dcmDataset, bm.BeamNumber, ref dicomDataSetConfig);

                    if (item.Dataset.Contains(DicomTags.ReferencedToleranceTableNumber))
                    {
                        bm.ReferencedToleranceTableNumber = item.Dataset.GetElement(DicomTags.ReferencedToleranceTableNumber).GetValueString();
                    }
                    // This runs even when the beam names no tolerance table. The number passed is
                    // then whatever the new BeamPlanLinac holds, and a row matches only when its
                    // text is exactly equal.
                    GetToleranceTable(ref bm, dcmDataset, bm.ReferencedToleranceTableNumber, ref dicomDataSetConfig);

                    GeFameOrigin(ref bm, dcmDataset, item.Dataset.GetElement(DicomTags.ReferencedPatientSetupNumber).GetValueString());

                    // If no fraction-group entry matched this beam, this copies the meterset the
                    // new BeamPlanLinac started with.
                    bm.TreatmentVolume = bm.SpecifiedPrimaryMeterset;

                    DcmItemSequence controlPointSequence = (DcmItemSequence)item.Dataset.GetItem(DicomTags.ControlPointSequence);
                    if (controlPointSequence != null && controlPointSequence.SequenceItems.Any())
                    {
                        for (int j = 0; j < controlPointSequence.SequenceItems.Count; j++)
                        {
                            DcmDataset row = controlPointSequence.SequenceItems[j].Dataset;
                            AnglePlanContentInfoLinac angle = new AnglePlanContentInfoLinac();
                            // Only the first control point has to carry gantry and couch angles. A
                            // later point that omits one inherits the first point's value, so a
                            // static beam at gantry 90 reports 90 for every point.
                            if (row.Contains(DicomTags.GantryAngle))
                            {
                                angle.GantryAngle =Convert.ToDouble( row.GetElement(DicomTags.GantryAngle).GetValueString());
                            }
                            else
                            {
                                angle.GantryAngle =Convert.ToDouble( controlPointSequence.SequenceItems[0].Dataset.GetElement(DicomTags.GantryAngle).GetValueString());
                            }
                            if (row.Contains(DicomTags.PatientSupportAngle))
                            {
                                angle.PatientSupportAngle =Convert.ToDouble( row.GetElement(DicomTags.PatientSupportAngle).GetValueString());
                            }                            
                            else
                            {
                                angle.PatientSupportAngle = Convert.ToDouble(controlPointSequence.SequenceItems[0].Dataset.GetElement(DicomTags.PatientSupportAngle).GetValueString());
                            }

                            angle.CumulativeMetersetWeight =Convert.ToDouble( row.GetElement(DicomTags.CumulativeMetersetWeight).GetValueString());
                            // The share of meterset delivered up to this point, rounded to 5
                            // decimals. With a meterset of 200 and a cumulative weight of 0.25,
                            // the result is 50.
                            angle.TreatmentVolume = Math.Round(bm.TreatmentVolume * angle.CumulativeMetersetWeight, 5);
                            // The dose rate is read from the first control point for every entry,
                            // with 300 when it is missing.
                            if (controlPointSequence.SequenceItems[0].Dataset.Contains(DicomTags.DoseRateSet))
                            {
                                angle.DoseRateSet =Convert.ToDouble( controlPointSequence.SequenceItems[0].Dataset.GetElement(DicomTags.DoseRateSet).GetValueString());
                            }
                            else
                            {
                                angle.DoseRateSet = 300;
                            }
                            // The isocenter is stored on the beam rather than the angle; every
                            // pass writes the same first-point value.
                            if (controlPointSequence.SequenceItems[0].Dataset.Contains(DicomTags.IsocenterPosition))
                            {
                                bm.IsocenterPosition = controlPointSequence.SequenceItems[0].Dataset.GetElement(DicomTags.IsocenterPosition).GetValueString();                               
                            }
                            // An empty energy string gives 0; any other text goes to Double.Parse,
                            // which throws if it is not numeric.
                            angle.NominalBeamEnergy = controlPointSequence.SequenceItems[0].Dataset.GetElement(DicomTags.NominalBeamEnergy).GetValueString() == "" ? 0 : Double.Parse(controlPointSequence.SequenceItems[0].Dataset.GetElement(DicomTags.NominalBeamEnergy).GetValueString());
                            // Only "PHOTON" gives MV; every other radiation type, electrons
                            // included, is labelled MEV.
                            angle.NominalBeamEnergyUnit = bm.RadiationType == "PHOTON" ? "MV" : "MEV";

                            // Jaw and leaf positions are per control point. A point without this
                            // sequence adds no devices, and LeafJawPositions is kept as the raw
                            // value string.
                            DcmItemSequence beamLimitingDevicePositionSequence = (DcmItemSequence)row.GetItem(DicomTags.BeamLimitingDevicePositionSequence);
                            if (beamLimitingDevicePositionSequence != null && beamLimitingDevicePositionSequence.SequenceItems.Any())
                            {
                                foreach (var deviceItem in beamLimitingDevicePositionSequence.SequenceItems)
                                {
                                    BeamLimitingDevicePositionSequence device = new BeamLimitingDevicePositionSequence();
                                    device.RTBeamLimitingDeviceType = deviceItem.Dataset.GetElement(DicomTags.RTBeamLimitingDeviceType).GetValueString();
                                    device.LeafJawPositions = deviceItem.Dataset.GetElement(DicomTags.LeafJawPositions).GetValueString();
                                    angle.beamLimitingDevicePositionSequence.Add(device);
                                }
                            }
                            if (row.Contains(DicomTags.GantryRotationDirection))
                            {
                                angle.GantryRotationDirection = row.GetElement(DicomTags.GantryRotationDirection).GetValueString();
                            }

                            // The collimator angle and its rotation direction always come from the
                            // first control point, even for later points.
                            angle.BeamLimitingDeviceAngle =double.Parse( controlPointSequence.SequenceItems[0].Dataset.GetElement(DicomTags.BeamLimitingDeviceAngle).GetValueString());


                            angle.BeamLimitingDeviceRotationDirection = controlPointSequence.SequenceItems[0].Dataset.GetElement(DicomTags.BeamLimitingDeviceRotationDirection).GetValueString();                           

                            bm.angleContentSequenceLinac.Add(angle);

                        }
                    }
                    // Beams are appended, so entries already in the list are kept.
                    dicomDataSetConfig.beamPlanLinacSequence.Add(bm);
                }
            }
        }

      


        /// <summary>
        /// Only the first fraction group is read. Its group number and planned fraction count go
        /// into the shared otherContentInfo and are rewritten with the same values for every beam.
        /// </summary>
        public void ReadFractionElement(ref BeamPlanLinac bm, DcmDataset dcmDataset, string beamNumber, ref DicomDataSetConfig dicomDataSetConfig)
        {
            DcmItemSequence fractionGroupSequence = (DcmItemSequence)dcmDataset.GetItem(DicomTags.FractionGroupSequence);
            if (fractionGroupSequence != null && fractionGroupSequence.SequenceItems.Any())
            {
                DcmDataset dataset = fractionGroupSequence.SequenceItems[0].Dataset;
                dicomDataSetConfig.otherContentInfo.FractionGroupNumber = dataset.GetElement(DicomTags.FractionGroupNumber).GetValueString();
                dicomDataSetConfig.otherContentInfo.ReferencedFractionNumber =dataset.GetElement(DicomTags.NumberOfFractionsPlanned).GetValueString();
                DcmItemSequence referencedBeamSequence = (DcmItemSequence)dataset.GetItem(DicomTags.ReferencedBeamSequence);
                if (referencedBeamSequence != null && referencedBeamSequence.SequenceItems.Any())
                {
                    foreach (var row in referencedBeamSequence.SequenceItems)
                    {
                        // The first referenced beam whose number text equals beamNumber supplies
                        // the meterset. When no entry matches, SpecifiedPrimaryMeterset is left as
                        // it was.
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
        /// Always gives the beam a new ToleranceTable whose only field set here is
        /// GantryAngleTolerance: the matching row's value, or the local default.
        /// </summary>
        public void GetToleranceTable(ref BeamPlanLinac bm, DcmDataset dcmDataset, string beamReferencedToleranceTableNumber, ref DicomDataSetConfig dicomDataSetConfig)
        {
            if (dcmDataset.Contains(DicomTags.ToleranceTableSequence))
            {
                DcmItemSequence toleranceTableSequence = (DcmItemSequence)dcmDataset.GetItem(DicomTags.ToleranceTableSequence);
                foreach (var row in toleranceTableSequence.SequenceItems)
                {
                    if (row.Dataset.GetElement(DicomTags.ToleranceTableNumber).GetValueString() == beamReferencedToleranceTableNumber)
                    {
                        double tableAngleTolerance = Convert.ToDouble(row.Dataset.GetElement(DicomTags.GantryAngleTolerance).GetValueString());
                        // An out-of-range value is replaced by the default, not pulled to the
                        // nearer bound. With Min 0, Max 5 and Default 1, a file value of 7 becomes
                        // 1, while 3 stays 3.
                        if (tableAngleTolerance>dicomDataSetConfig.localToleranceTable.GantryAngleTolerance.Max || tableAngleTolerance<dicomDataSetConfig.localToleranceTable.GantryAngleTolerance.Min)
                        {
                            tableAngleTolerance = dicomDataSetConfig.localToleranceTable.GantryAngleTolerance.Default;
                        }
                        bm.toleranceTable = new ToleranceTable();
                        bm.toleranceTable.GantryAngleTolerance = tableAngleTolerance;
                        return;
                    }
                }
                // Reached when no row's number matches, including when the beam has no reference.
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
                DcmItemSequence patientSetupSequence = (DcmItemSequence)dcmDataset.GetItem(DicomTags.PatientSetupSequence);
                foreach (var row in patientSetupSequence.SequenceItems)
                {                    
                    // A setup whose number matches but that lacks private tag 300B,1080 is
                    // skipped, and the search goes on. The first item that has both wins; if none
                    // has both, FameOrigin is left unchanged.
                    if (row.Dataset.GetElement(DicomTags.PatientSetupNumber).GetValueString() == patientnumber && DicomPrivateTag.IsExistPrivateTag(row.Dataset, 0x300B, 0x1080))
                    {
                        bm.FameOrigin = DicomPrivateTag.GetPrivateTagValueString(row.Dataset, 0x300B, 0x1080, "GB2312");
                        break;
                    }
                }
            }
        }
    }
}
