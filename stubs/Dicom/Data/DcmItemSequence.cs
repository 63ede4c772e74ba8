// Part of the stand-in for the DICOM toolkit (written from its callers in TORVORO.OIS).
using System.Collections.Generic;

namespace Dicom.Data
{
    /// <summary>A sequence (SQ) element: a list of items, each holding a dataset.</summary>
    public class DcmItemSequence : DcmItem
    {
        /// <summary>Creates an empty sequence for the tag.</summary>
        public DcmItemSequence(DicomTag tag) : base(tag, DicomVR.SQ) { }

        /// <summary>The items, in order; the list may be sorted, cleared and changed in place.</summary>
        public List<DcmItemSequenceItem> SequenceItems { get; } = new List<DcmItemSequenceItem>();

        /// <summary>Appends an item.</summary>
        public void AddSequenceItem(DcmItemSequenceItem item) => SequenceItems.Add(item);
    }

    /// <summary>An item of a sequence.</summary>
    public class DcmItemSequenceItem
    {
        /// <summary>The item's dataset (a new empty one unless set).</summary>
        public DcmDataset Dataset { get; set; } = new DcmDataset();
    }
}
