/*
 * Copies the plan's study and series UIDs, study ID, series number and instance number into
 * studyInfoConfigData.
 */
using System;
using System.Linq;
using Dicom.Data;


namespace TORVORO.OIS
{
    public class ReadStudyInfoDataHelper
    {
        public ReadStudyInfoDataHelper(DcmDataset dcmDataset, ref DicomDataSetConfig dicomDataSetConfig)
        {
       
            // Every element is optional here; one that is absent leaves its config field with its
            // earlier value.
            if (dcmDataset.Contains(DicomTags.StudyInstanceUID))
            {
                dicomDataSetConfig.studyInfoConfigData.StudyInstanceUID=dcmDataset.GetElement(DicomTags.StudyInstanceUID).GetValueString();
            }
            if (dcmDataset.Contains(DicomTags.SeriesInstanceUID))
            {
                dicomDataSetConfig.studyInfoConfigData.SeriesInstanceUID=dcmDataset.GetElement(DicomTags.SeriesInstanceUID).GetValueString();              
            }
            if (dcmDataset.Contains(DicomTags.StudyID))
            {
                dicomDataSetConfig.studyInfoConfigData.StudyID= dcmDataset.GetElement(DicomTags.StudyID).GetValueString();
            }
            if (dcmDataset.Contains(DicomTags.SeriesNumber))
            {
                dicomDataSetConfig.studyInfoConfigData.SeriesNumber=dcmDataset.GetElement(DicomTags.SeriesNumber).GetValueString();
            }
            if (dcmDataset.Contains(DicomTags.InstanceNumber))
            {
                dicomDataSetConfig.studyInfoConfigData.InstanceNumber= dcmDataset.GetElement(DicomTags.InstanceNumber).GetValueString();      
            }
        }

    }
}
