// Part of the stand-in for the DICOM toolkit (written from its callers in TORVORO.OIS).
using System.Text;
using Dicom.Data;

namespace Dicom.OUR
{
    /// <summary>Access to private elements by number, their text in a given encoding.</summary>
    public static class DicomPrivateTag
    {
        /// <summary>True when the dataset holds the element (group,element).</summary>
        public static bool IsExistPrivateTag(DcmDataset dataset, short group, short element)
            => dataset.Contains(new DicomTag((ushort)group, (ushort)element));

        /// <summary>
        /// The raw value of element (group,element) decoded with the named encoding (e.g. "GB2312"),
        /// padding (spaces, NULs) trimmed; null when the dataset has no such element.
        /// </summary>
        public static string GetPrivateTagValueString(DcmDataset dataset, short group, short element, string encodingName)
        {
            var e = dataset.GetElement(new DicomTag((ushort)group, (ushort)element));
            return e == null ? null : Encoding.GetEncoding(encodingName).GetString(e.Data).Trim(' ', '\0');
        }
    }
}
