/*
 * Writes the record's descriptive header into the caller's dataset. The character set, study date
 * and time, series description and model name come from the config, and the creation date and time
 * from the clock. The SOP class is the RT beams treatment record with the given instance UID,
 * Modality is RTRECORD and both physician names are written empty.
 */
using System;
using Dicom;
using Dicom.Data;

namespace TORVORO.OIS
{
    public class WriteDescriptiveInfoDataHelper
    {
        public WriteDescriptiveInfoDataHelper(ref DcmDataset dcmDataset, DicomDataSetConfig dicomDataSetConfig, DicomUID m_SOPInstanceUID)
        {
            DateTime now = DateTime.Now;
            dcmDataset.AddElementWithValue(DicomTags.SpecificCharacterSet, dicomDataSetConfig.descriptiveInfoConfigData.SpecificCharacterSet);
            // Date and time come from a single DateTime.Now read, so the pair names the same
            // instant even across midnight.
            dcmDataset.AddElementWithValue(DicomTags.InstanceCreationDate, now.ToString("yyyyMMdd"));
            dcmDataset.AddElementWithValue(DicomTags.InstanceCreationTime, now.ToString("HHmmss"));
            dcmDataset.AddElementWithValue(DicomTags.SOPClassUID, DicomUID.RTBeamsTreatmentRecordStorage.UID);
            dcmDataset.AddElementWithValue(DicomTags.SOPInstanceUID, m_SOPInstanceUID);
            dcmDataset.AddElementWithValue(DicomTags.StudyDate, dicomDataSetConfig.descriptiveInfoConfigData.StudyDate);
            dcmDataset.AddElementWithValue(DicomTags.StudyTime, dicomDataSetConfig.descriptiveInfoConfigData.StudyTime);
            dcmDataset.AddElementWithValue(DicomTags.Modality, "RTRECORD");
            dcmDataset.AddElementWithValue(DicomTags.Manufacturer, "OUR");
            dcmDataset.AddElementWithValue(DicomTags.ReferringPhysiciansName, "");
            dcmDataset.AddElementWithValue(DicomTags.SeriesDescription, dicomDataSetConfig.descriptiveInfoConfigData.SeriesDescription);
            dcmDataset.AddElementWithValue(DicomTags.PhysiciansOfRecord, "");
            dcmDataset.AddElementWithValue(DicomTags.ManufacturersModelName, dicomDataSetConfig.descriptiveInfoConfigData.ManufacturersModelName);
        }
    }
}
