/*
 * Copies the implementation class UID and, when present, the implementation version name from the
 * dataset into fileMetaInfoData.
 */
using System;
using System.Linq;
using Dicom.Data;

namespace TORVORO.OIS
{
    public class ReadFileMetaInfoDataHelper
    {
        public ReadFileMetaInfoDataHelper(DcmDataset dcmDataset, ref DicomDataSetConfig dicomDataSetConfig)
        {
            dicomDataSetConfig.fileMetaInfoData.ImplementationClassUID=dcmDataset.GetElement(DicomTags.ImplementationClassUID).GetValueString();
            // Without a version name the field keeps its earlier value.
            if (dcmDataset.Contains(DicomTags.ImplementationVersionName))
            { 
                dicomDataSetConfig.fileMetaInfoData.ImplementationVersionName=dcmDataset.GetElement(DicomTags.ImplementationVersionName).GetValueString();
            }
           

        }
    }
}
