/*
 * Saves a finished dataset as a DICOM file in the send folder under the start directory, named by
 * the SOP instance UID plus .dcm. Both methods run the same steps: fill the meta header with the
 * RT beams treatment record class, the instance UID, explicit VR little endian and the config's
 * implementation values, clear the folder, then save.
 */
using System;
using System.Linq;
using Dicom;
using System.IO;
using Dicom.Data;

namespace TORVORO.OIS
{
    public class WriteDicomHelper
    {

        public static void WriteDicomFile(DcmDataset dcmDataset, DicomDataSetConfig dicomDataSetConfig, DicomUID m_SOPInstanceUID)
        {
            DicomFileFormat dicomFileFormat = new DicomFileFormat(dcmDataset, false);
            dicomFileFormat.FileMetaInfo.FileMetaInformationVersion = DcmFileMetaInfo.Version;
            dicomFileFormat.FileMetaInfo.AddElementWithValue(DicomTags.MediaStorageSOPClassUID, DicomUID.RTBeamsTreatmentRecordStorage.UID);
            // The header's instance UID matches the dataset's SOPInstanceUID only when the caller
            // passes the same UID it gave the descriptive-info writer.
            dicomFileFormat.FileMetaInfo.AddElementWithValue(DicomTags.MediaStorageSOPInstanceUID, m_SOPInstanceUID);
            dicomFileFormat.FileMetaInfo.AddElementWithValue(DicomTags.TransferSyntaxUID, DicomUID.ExplicitVRLittleEndian.UID);
            dicomFileFormat.FileMetaInfo.AddElementWithValue(DicomTags.ImplementationClassUID, dicomDataSetConfig.fileMetaInfoData.ImplementationClassUID);
            dicomFileFormat.FileMetaInfo.AddElementWithValue(DicomTags.ImplementationVersionName, dicomDataSetConfig.fileMetaInfoData.ImplementationVersionName);
            dicomFileFormat.FileMetaInfo.AddElementWithValue(DicomTags.SourceApplicationEntityTitle, "OCIDLL");
            // Every file directly in the send folder is deleted first, so after the save the
            // folder holds only this record; subfolders are left in place, and a missing send
            // folder makes GetFiles throw.
            Directory.GetFiles(CommonHelper.GetStartDirectory() + "\\send").ToList().ForEach(File.Delete);
            string str = CommonHelper.GetStartDirectory() + "\\send\\" + m_SOPInstanceUID.UID + ".dcm";
            dicomFileFormat.Save(str, DicomWriteOptions.Default, false);
        }


        /// <summary>
        /// Same steps and same output path as WriteDicomFile, so a call to either one deletes
        /// whatever file the other left in the send folder.
        /// </summary>
        public static void WriteDicomFileRecord(DcmDataset dcmDataset, DicomDataSetConfig dicomDataSetConfig, DicomUID m_SOPInstanceUID)
        {
            DicomFileFormat dicomFileFormat = new DicomFileFormat(dcmDataset, false);
            dicomFileFormat.FileMetaInfo.FileMetaInformationVersion = DcmFileMetaInfo.Version;
            dicomFileFormat.FileMetaInfo.AddElementWithValue(DicomTags.MediaStorageSOPClassUID, DicomUID.RTBeamsTreatmentRecordStorage.UID);
            dicomFileFormat.FileMetaInfo.AddElementWithValue(DicomTags.MediaStorageSOPInstanceUID, m_SOPInstanceUID);
            dicomFileFormat.FileMetaInfo.AddElementWithValue(DicomTags.TransferSyntaxUID, DicomUID.ExplicitVRLittleEndian.UID);
            dicomFileFormat.FileMetaInfo.AddElementWithValue(DicomTags.ImplementationClassUID, dicomDataSetConfig.fileMetaInfoData.ImplementationClassUID);
            dicomFileFormat.FileMetaInfo.AddElementWithValue(DicomTags.ImplementationVersionName, dicomDataSetConfig.fileMetaInfoData.ImplementationVersionName);
            dicomFileFormat.FileMetaInfo.AddElementWithValue(DicomTags.SourceApplicationEntityTitle, "OCIDLL");
            Directory.GetFiles(CommonHelper.GetStartDirectory() + "\\send").ToList().ForEach(File.Delete);
            string str = CommonHelper.GetStartDirectory() + "\\send\\" + m_SOPInstanceUID.UID + ".dcm";
            dicomFileFormat.Save(str, DicomWriteOptions.Default, false);
        }
    }
}
