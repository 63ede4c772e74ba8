/*
 * Copies study and series UIDs, study ID, series number and instance number from the config into
 * the dataset, then adds one fixed template name.
 */
using System;
using Dicom.Data;
using Dicom;

namespace TORVORO.OIS
{
    public class WriteStudyInfoDataHelper
    {
        public WriteStudyInfoDataHelper(ref DcmDataset dcmDataset, DicomDataSetConfig dicomDataSetConfig)
        {
            dcmDataset.AddElementWithValue(DicomTags.StudyInstanceUID, dicomDataSetConfig.studyInfoConfigData.StudyInstanceUID);
            dcmDataset.AddElementWithValue(DicomTags.SeriesInstanceUID, dicomDataSetConfig.studyInfoConfigData.SeriesInstanceUID);
            dcmDataset.AddElementWithValue(DicomTags.StudyID, dicomDataSetConfig.studyInfoConfigData.StudyID);
            dcmDataset.AddElementWithValue(DicomTags.SeriesNumber, dicomDataSetConfig.studyInfoConfigData.SeriesNumber);
            dcmDataset.AddElementWithValue(DicomTags.InstanceNumber, dicomDataSetConfig.studyInfoConfigData.InstanceNumber);
            
            // The template name is set only when AddElement reports it added the element;
            // Split(',') on "FDCM0.1" gives a one-element array.
            if (dcmDataset.AddElement(DicomTags.ImplantAssemblyTemplateName, DicomVR.LO))
            {
                dcmDataset.GetLO(DicomTags.ImplantAssemblyTemplateName).SetValues("FDCM0.1".Split(','));
            }
        }
    }
}
