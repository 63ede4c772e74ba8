/*
 * Copies five patient fields from the config into the dataset as given: name, ID, birth date,
 * birth time and sex. No value is checked or reformatted before it is added.
 */
using Dicom.Data;
using Dicom;

namespace TORVORO.OIS
{
    public class WritePatientInfoDataHelper
    {
        public WritePatientInfoDataHelper(ref DcmDataset dcmDataset, DicomDataSetConfig dicomDataSetConfig)
        {
            dcmDataset.AddElementWithValue(DicomTags.PatientsName, dicomDataSetConfig.patientInfoConfigData.PatientsName);
            dcmDataset.AddElementWithValue(DicomTags.PatientID, dicomDataSetConfig.patientInfoConfigData.PatientID);
            dcmDataset.AddElementWithValue(DicomTags.PatientsBirthDate, dicomDataSetConfig.patientInfoConfigData.PatientsBirthDate);
            dcmDataset.AddElementWithValue(DicomTags.PatientsBirthTime, dicomDataSetConfig.patientInfoConfigData.PatientsBirthTime);
            dcmDataset.AddElementWithValue(DicomTags.PatientsSex, dicomDataSetConfig.patientInfoConfigData.PatientsSex);
        }
    }
}
