/*
 * Fills machineInfoConfigData from the plan. It takes the dosimeter unit and one machine entry
 * from the first beam, and adds the plan's own SOP class, SOP instance and plan name.
 */
using System;
using System.Linq;
using Dicom.Data;

namespace TORVORO.OIS
{
    public class ReadMachineInfoDataHelper
    {
        public ReadMachineInfoDataHelper(DcmDataset dcmDataset, ref DicomDataSetConfig dicomDataSetConfig)
        {        
            DcmItemSequence dcmItemSequence = (DcmItemSequence)dcmDataset.GetItem(DicomTags.BeamSequence);
            if (dcmItemSequence != null && dcmItemSequence.SequenceItems.Any())
            {  
                // The break at the end means only the first beam is read and one MachineSequence
                // is added per call. If the beam-plan reader has already run on this dataset, that
                // first beam is the one at the top of its descending sort.
                foreach (var item in dcmItemSequence.SequenceItems)
                {
                    dicomDataSetConfig.machineInfoConfigData.PrimaryDosimeterUnit = item.Dataset.GetElement(DicomTags.PrimaryDosimeterUnit).GetValueString();
                    MachineSequence machine = new MachineSequence();
                    // Manufacturer, institution name and serial number are fixed values, not read
                    // from the plan.
                    machine.Manufacturer = "OUR";
                    machine.InstitutionName = "";
                    if (dcmDataset.Contains(DicomTags.ManufacturersModelName))
                    {
                        machine.ManufacturersModelName = dcmDataset.GetElement(DicomTags.ManufacturersModelName).GetValueString();
                    }               
                    machine.DeviceSerialNumber = "100725665";
                    machine.TreatmentMachineName= item.Dataset.GetElement(DicomTags.TreatmentMachineName).GetValueString();
                    dicomDataSetConfig.machineInfoConfigData.machineSequences.Add(machine);
                    break;
                }
            }           
            // The referenced SOP class and instance are the plan's own identifiers, so they point
            // back to this dataset.
            dicomDataSetConfig.machineInfoConfigData.ReferencedSOPClassUID=dcmDataset.GetElement(DicomTags.SOPClassUID).GetValueString();
            dicomDataSetConfig.machineInfoConfigData.ReferencedSOPInstanceUID=dcmDataset.GetElement(DicomTags.SOPInstanceUID).GetValueString();
            dicomDataSetConfig.machineInfoConfigData.RTPlanName=dcmDataset.GetElement(DicomTags.RTPlanName).GetValueString();            
        }
    }
}
