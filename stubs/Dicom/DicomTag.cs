// Part of the stand-in for the DICOM toolkit (written from its callers in TORVORO.OIS).
namespace Dicom.Data
{
    /// <summary>A DICOM tag: group and element number.</summary>
    public sealed class DicomTag
    {
        /// <summary>Creates the tag (group,element).</summary>
        public DicomTag(ushort group, ushort element)
        {
            Group = group;
            Element = element;
        }

        /// <summary>The group number.</summary>
        internal ushort Group { get; }

        /// <summary>The element number.</summary>
        internal ushort Element { get; }

        /// <summary>Group and element in one number, group in the high half; the sort key.</summary>
        internal uint Card => ((uint)Group << 16) | Element;

        /// <inheritdoc/>
        public override bool Equals(object obj) => obj is DicomTag t && t.Card == Card;

        /// <inheritdoc/>
        public override int GetHashCode() => (int)Card;

        /// <summary>The tag as "(gggg,eeee)".</summary>
        public override string ToString() => $"({Group:X4},{Element:X4})";
    }
}
