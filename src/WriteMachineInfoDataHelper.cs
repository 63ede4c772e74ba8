using Dicom.Data;
using Dicom;

namespace TORVORO.OIS
{
    public class WriteMachineInfoDataHelper
    {
        /// <summary>
        /// Puts the primary dosimeter unit at top level, then two one-item sequences: the treatment
        /// machine described by the first configured machine entry, and the referenced RT plan
        /// identified by SOP class and instance UID from the config.
        /// </summary>
        public WriteMachineInfoDataHelper(ref DcmDataset dcmDataset, DicomDataSetConfig dicomDataSetConfig)
        {
            dcmDataset.AddElementWithValue(DicomTags.PrimaryDosimeterUnit, dicomDataSetConfig.machineInfoConfigData.PrimaryDosimeterUnit);
            DcmDataset treatmentMachineDataset = new DcmDataset();
            // Only the first configured machine is written; an empty machineSequences list makes
            // this index throw.
            treatmentMachineDataset.AddElementWithValue(DicomTags.Manufacturer, dicomDataSetConfig.machineInfoConfigData.machineSequences[0].Manufacturer);
            treatmentMachineDataset.AddElementWithValue(DicomTags.InstitutionName, dicomDataSetConfig.machineInfoConfigData.machineSequences[0].InstitutionName);
            treatmentMachineDataset.AddElementWithValue(DicomTags.ManufacturersModelName, dicomDataSetConfig.machineInfoConfigData.machineSequences[0].ManufacturersModelName);
            treatmentMachineDataset.AddElementWithValue(DicomTags.DeviceSerialNumber, dicomDataSetConfig.machineInfoConfigData.machineSequences[0].DeviceSerialNumber);
            treatmentMachineDataset.AddElementWithValue(DicomTags.TreatmentMachineName, dicomDataSetConfig.machineInfoConfigData.machineSequences[0].TreatmentMachineName);

            DcmItemSequenceItem treatmentMachineInnerItem = new DcmItemSequenceItem();
            treatmentMachineInnerItem.Dataset = treatmentMachineDataset;
            DcmItemSequence treatmentMachineSequence = new DcmItemSequence(DicomTags.TreatmentMachineSequence);
            treatmentMachineSequence.AddSequenceItem(treatmentMachineInnerItem);
            dcmDataset.AddItem(treatmentMachineSequence);

            //关联RTPLAN
            DcmDataset ReferencedRTPlanInstanceData = new DcmDataset();
            // Both plan UIDs are copied from config as given, so the record points at whatever
            // plan the config names.
            ReferencedRTPlanInstanceData.AddElementWithValue(DicomTags.ReferencedSOPClassUID, dicomDataSetConfig.machineInfoConfigData.ReferencedSOPClassUID);
            ReferencedRTPlanInstanceData.AddElementWithValue(DicomTags.ReferencedSOPInstanceUID, dicomDataSetConfig.machineInfoConfigData.ReferencedSOPInstanceUID);

            DcmItemSequenceItem ReferencedRTPlanInstanceItem = new DcmItemSequenceItem();
            ReferencedRTPlanInstanceItem.Dataset = ReferencedRTPlanInstanceData;
            DcmItemSequence ReferencedRTPlanSequence = new DcmItemSequence(DicomTags.ReferencedRTPlanSequence);
            ReferencedRTPlanSequence.AddSequenceItem(ReferencedRTPlanInstanceItem);
            dcmDataset.AddItem(ReferencedRTPlanSequence);
        }
    }
}
