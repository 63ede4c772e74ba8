/*
 * Copies the plan's character set, study date and time, optional series description and model
 * name, and the referenced structure set UID into descriptiveInfoConfigData. Optional elements are
 * checked with Contains, and a field whose element is absent is left untouched.
 */
using System;
using System.Linq;
using Dicom.Data;

namespace TORVORO.OIS
{
    public class ReadDescriptiveInfoDataHelper
    {

        public ReadDescriptiveInfoDataHelper(DcmDataset dcmDataset, ref DicomDataSetConfig dicomDataSetConfig)
        {
            // Character set, study date and study time are read with no Contains check, so the
            // plan is expected to carry them.
            dicomDataSetConfig.descriptiveInfoConfigData.SpecificCharacterSet=dcmDataset.GetElement(DicomTags.SpecificCharacterSet).GetValueString();
            dicomDataSetConfig.descriptiveInfoConfigData.StudyDate=dcmDataset.GetElement(DicomTags.StudyDate).GetValueString();
            dicomDataSetConfig.descriptiveInfoConfigData.StudyTime=dcmDataset.GetElement(DicomTags.StudyTime).GetValueString();
            if (dcmDataset.Contains(DicomTags.SeriesDescription))
            {
                dicomDataSetConfig.descriptiveInfoConfigData.SeriesDescription=dcmDataset.GetElement(DicomTags.SeriesDescription).GetValueString();
            }
            if (dcmDataset.Contains(DicomTags.ManufacturersModelName))
            {
                dicomDataSetConfig.descriptiveInfoConfigData.ManufacturersModelName=dcmDataset.GetElement(DicomTags.ManufacturersModelName).GetValueString();
            }               
            DcmItemSequence dcmItemSequence = (DcmItemSequence)dcmDataset.GetItem(DicomTags.ReferencedStructureSetSequence);
            if (dcmItemSequence != null && dcmItemSequence.SequenceItems.Any())
            {
                // Each item overwrites the same field, so with two referenced structure sets the
                // second one's UID is the one kept.
                foreach (var item in dcmItemSequence.SequenceItems)
                {
                    dicomDataSetConfig.descriptiveInfoConfigData.StructSopInstanceUID=item.Dataset.GetElement(DicomTags.ReferencedSOPInstanceUID).GetValueString();
                }
            }
        }
    }
}
