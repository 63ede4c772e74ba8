/*
 * Writes fixed equipment values into the dataset: a literal serial number and software version
 * "1.0", with spatial resolution and last calibration date and time left empty.
 */
using Dicom.Data;

namespace TORVORO.OIS
{
    // 设备信息
    public class WriteEquipmentInfoDataHelper
    {
        public WriteEquipmentInfoDataHelper(ref DcmDataset dcmDataset, DicomDataSetConfig dicomDataSetConfig)
        {
            dcmDataset.AddElementWithValue(DicomTags.DeviceSerialNumber, "100725665");
            dcmDataset.AddElementWithValue(DicomTags.SoftwareVersions, "1.0");
            dcmDataset.AddElementWithValue(DicomTags.SpatialResolution, "");
            dcmDataset.AddElementWithValue(DicomTags.DateOfLastCalibration, "");
            dcmDataset.AddElementWithValue(DicomTags.TimeOfLastCalibration, "");
        }
    }
}
