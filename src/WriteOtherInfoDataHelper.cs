/*
 * Writes treatment dates and the fraction summary into the dataset. All dates and times come from
 * one clock read, so the top-level treatment date and time and the nested summary date and time
 * agree. The summary is a one-item fraction group sequence holding a one-item fraction status
 * sequence marked NORMAL.
 */
using System;
using Dicom.Data;

namespace TORVORO.OIS
{
    public class WriteOtherInfoDataHelper
    {
        public WriteOtherInfoDataHelper(ref DcmDataset dcmDataset, DicomDataSetConfig dicomDataSetConfig)
        {
            DateTime now = DateTime.Now;
            dcmDataset.AddElementWithValue(DicomTags.FirstTreatmentDate, now.ToString("yyyyMMdd"));
            dcmDataset.AddElementWithValue(DicomTags.CurrentTreatmentStatus, "NORMAL");
            dcmDataset.AddElementWithValue(DicomTags.TreatmentDate, now.ToString("yyyyMMdd"));
            dcmDataset.AddElementWithValue(DicomTags.TreatmentTime, now.ToString("HHmmss"));
            DcmItemSequence fractionGroupSequenceDataSet = new DcmItemSequence(DicomTags.FractionGroupSummarySequence);
            DcmDataset fractionGroupDataSet = new DcmDataset();
            // Delivered fractions are always written as "0"; planned fractions take the configured
            // ReferencedFractionNumber, the same value written as the referenced fraction number
            // below.
            fractionGroupDataSet.AddElementWithValue(DicomTags.NumberOfFractionsDelivered, "0");
            fractionGroupDataSet.AddElementWithValue(DicomTags.NumberOfFractionsPlanned, dicomDataSetConfig.otherContentInfo.ReferencedFractionNumber);
            fractionGroupDataSet.AddElementWithValue(DicomTags.ReferencedFractionGroupNumber, dicomDataSetConfig.otherContentInfo.FractionGroupNumber);
            DcmItemSequence fractionStatusSummarySequence = new DcmItemSequence(DicomTags.FractionStatusSummarySequence);
            DcmDataset fractionStatusSummaryDataset = new DcmDataset();
            fractionStatusSummaryDataset.AddElementWithValue(DicomTags.TreatmentTerminationStatus, "NORMAL");
            fractionStatusSummaryDataset.AddElementWithValue(DicomTags.ReferencedFractionNumber, dicomDataSetConfig.otherContentInfo.ReferencedFractionNumber);
            fractionStatusSummaryDataset.AddElementWithValue(DicomTags.TreatmentDate, now.ToString("yyyyMMdd"));
            fractionStatusSummaryDataset.AddElementWithValue(DicomTags.TreatmentTime, now.ToString("HHmmss"));
            DcmItemSequenceItem fractionStatusSummaryInnerItem = new DcmItemSequenceItem();
            fractionStatusSummaryInnerItem.Dataset = fractionStatusSummaryDataset;
            fractionStatusSummarySequence.AddSequenceItem(fractionStatusSummaryInnerItem);
            // The status summary nests inside the fraction group item, and only the outer group
            // sequence is added to the top-level dataset.
            fractionGroupDataSet.AddItem(fractionStatusSummarySequence);
            DcmItemSequenceItem fractionGroupArrayItem = new DcmItemSequenceItem();
            fractionGroupArrayItem.Dataset = fractionGroupDataSet;
            fractionGroupSequenceDataSet.AddSequenceItem(fractionGroupArrayItem);
            dcmDataset.AddItem(fractionGroupSequenceDataSet);
        }
    }
}
