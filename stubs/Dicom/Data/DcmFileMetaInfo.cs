// Part of the stand-in for the DICOM toolkit (written from its callers in TORVORO.OIS).
namespace Dicom.Data
{
    /// <summary>The file meta information (group 0002) of a DICOM file.</summary>
    public class DcmFileMetaInfo : DcmDataset
    {
        /// <summary>(0002,0001) File Meta Information Version, OB.</summary>
        internal static readonly DicomTag VersionTag = new DicomTag(0x0002, 0x0001);

        /// <summary>The version this stand-in writes: 00 01.</summary>
        public static byte[] Version => new byte[] { 0, 1 };

        /// <summary>The value of (0002,0001); null when absent.</summary>
        public byte[] FileMetaInformationVersion
        {
            get => GetUN(VersionTag)?.Values<byte>();
            set
            {
                AddElement(VersionTag, DicomVR.OB);
                GetUN(VersionTag).SetValues(value);
            }
        }
    }
}
