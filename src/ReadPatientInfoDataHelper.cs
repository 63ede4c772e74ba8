/*
 * Copies patient identity, optional private tolerance and couch-registration values, treatment
 * sites, and setup details into patientInfoConfigData. Private tags in group 300B are read as
 * GB2312 text, and only when present. The patient setup sequence is then scanned four times, for
 * the origin, the patient position, a fixation device type and a setup device type. Each scan
 * stops at its first hit and leaves its field untouched when nothing matches.
 */
using System;
using System.Linq;
using Dicom.Data;
using Dicom.OUR;

namespace TORVORO.OIS
{
    public class ReadPatientInfoDataHelper
    {
        public ReadPatientInfoDataHelper(DcmDataset dcmDataset, ref DicomDataSetConfig dicomDataSetConfig)
        {
           // Name, ID, birth date and sex are read with no Contains check; birth time and the
           // later fields are optional.
           dicomDataSetConfig.patientInfoConfigData.PatientsName= dcmDataset.GetElement(DicomTags.PatientsName).GetValueString();
           dicomDataSetConfig.patientInfoConfigData.PatientID= dcmDataset.GetElement(DicomTags.PatientID).GetValueString();
           dicomDataSetConfig.patientInfoConfigData.PatientsBirthDate= dcmDataset.GetElement(DicomTags.PatientsBirthDate).GetValueString();
            if (dcmDataset.Contains(DicomTags.PatientsBirthTime))
            {
                dicomDataSetConfig.patientInfoConfigData.PatientsBirthTime= dcmDataset.GetElement(DicomTags.PatientsBirthTime).GetValueString();
            }
           dicomDataSetConfig.patientInfoConfigData.PatientsSex= dcmDataset.GetElement(DicomTags.PatientsSex).GetValueString();

            // Each private value is written only when its tag exists, so an absent one keeps
            // whatever the field held before.
            if (DicomPrivateTag.IsExistPrivateTag(dcmDataset, 0x300B, 0x1028))
            {
                dicomDataSetConfig.patientInfoConfigData.CollimatorTolerence= DicomPrivateTag.GetPrivateTagValueString(dcmDataset, 0x300B, 0x1028, "GB2312");
            }
            if (DicomPrivateTag.IsExistPrivateTag(dcmDataset, 0x300B, 0x1029))
            {
                dicomDataSetConfig.patientInfoConfigData.SwingangleTolerence=DicomPrivateTag.GetPrivateTagValueString(dcmDataset, 0x300B, 0x1029, "GB2312");
            }
           
            if (DicomPrivateTag.IsExistPrivateTag(dcmDataset, 0x300B, 0x1031))
            {
                dicomDataSetConfig.patientInfoConfigData.CouchRegistrationVert=DicomPrivateTag.GetPrivateTagValueString(dcmDataset, 0x300B, 0x1031, "GB2312");
            }
            if (DicomPrivateTag.IsExistPrivateTag(dcmDataset, 0x300B, 0x1032))
            {
                dicomDataSetConfig.patientInfoConfigData.CouchRegistrationLong=DicomPrivateTag.GetPrivateTagValueString(dcmDataset, 0x300B, 0x1032, "GB2312");
            }
            if (DicomPrivateTag.IsExistPrivateTag(dcmDataset, 0x300B, 0x1033))
            {
                dicomDataSetConfig.patientInfoConfigData.CouchRegistrationLat=DicomPrivateTag.GetPrivateTagValueString(dcmDataset, 0x300B, 0x1033, "GB2312");
            }
            if (dcmDataset.Contains(DicomTags.TreatmentSites))
            {
                dicomDataSetConfig.patientInfoConfigData.TreatmentSites=dcmDataset.GetElement(DicomTags.TreatmentSites).GetValueString();
            }
            DcmItemSequence dcmItemSequence = (DcmItemSequence)dcmDataset.GetItem(DicomTags.PatientSetupSequence);
            if (dcmItemSequence != null && dcmItemSequence.SequenceItems.Any())
            {
                foreach (var item in dcmItemSequence.SequenceItems)
                {
                    // The origin comes from the first setup that carries the private tag, whatever
                    // its setup number. The beam-plan reader instead matches the tag to each
                    // beam's referenced setup number.
                    if (DicomPrivateTag.IsExistPrivateTag(item.Dataset, 0x300B, 0x1080))
                    {
                        dicomDataSetConfig.patientInfoConfigData.PatientOrigin=DicomPrivateTag.GetPrivateTagValueString(item.Dataset, 0x300B, 0x1080, "GB2312");
                        break;
                    }

                }
                foreach (var item in dcmItemSequence.SequenceItems)
                {
                    if (item.Dataset.Contains(DicomTags.PatientPosition))
                    {
                        dicomDataSetConfig.patientInfoConfigData.PatientPosition=item.Dataset.GetElement(DicomTags.PatientPosition).GetValueString();
                        break;
                    }
                }
                foreach (var item in dcmItemSequence.SequenceItems)
                {
                    // The inner break stops at a setup's first device with a type. The Any check
                    // then stops the outer loop, so a setup whose devices all lack a type lets the
                    // scan move on to the next setup.
                    DcmItemSequence fixationDeviceSequence = (DcmItemSequence)item.Dataset.GetItem(DicomTags.FixationDeviceSequence);
                    if (fixationDeviceSequence != null && fixationDeviceSequence.SequenceItems.Any())
                    {
                        foreach (var deviceItem in fixationDeviceSequence.SequenceItems)
                        {
                            if (deviceItem.Dataset.Contains(DicomTags.FixationDeviceType))
                            {
                                dicomDataSetConfig.patientInfoConfigData.FixationDeviceType=deviceItem.Dataset.GetElement(DicomTags.FixationDeviceType).GetValueString();
                                break;
                            }
                        }
                        // The outer loop stops once this item gave a type.
                        if (fixationDeviceSequence.SequenceItems.Any(o => o.Dataset.Contains(DicomTags.FixationDeviceType)))
                        { break; }
                    }
                }
                foreach (var item in dcmItemSequence.SequenceItems)
                {
                    DcmItemSequence setupDeviceSequence = (DcmItemSequence)item.Dataset.GetItem(DicomTags.SetupDeviceSequence);
                    if (setupDeviceSequence != null && setupDeviceSequence.SequenceItems.Any())
                    {
                        foreach (var deviceItem in setupDeviceSequence.SequenceItems)
                        {
                            if (deviceItem.Dataset.Contains(DicomTags.SetupDeviceType))
                            {
                                // The first setup device type found is stored as HeadFrame.
                                dicomDataSetConfig.patientInfoConfigData.HeadFrame=deviceItem.Dataset.GetElement(DicomTags.SetupDeviceType).GetValueString();
                                break;
                            }

                        }
                        // Same two-level stop as the fixation scan: setups with no typed setup
                        // device are passed over.
                        if (setupDeviceSequence.SequenceItems.Any(o => o.Dataset.Contains(DicomTags.SetupDeviceType)))
                        { break; }
                    }

                }

            }
        }

    }
         

}
