// Part of the stand-in for the DICOM toolkit (written from its callers in TORVORO.OIS).
using System;
using System.Collections.Generic;

namespace Dicom.Data
{
    /// <summary>
    /// A dataset: elements and sequences by tag, kept in tag order. Getters return null when the
    /// element is absent (or is not of the asked kind).
    /// </summary>
    public class DcmDataset
    {
        private readonly SortedDictionary<uint, DcmItem> items = new SortedDictionary<uint, DcmItem>();

        /// <summary>The elements and sequences in tag order.</summary>
        internal IEnumerable<DcmItem> Items => items.Values;

        #region Lookup
        /// <summary>True when the dataset holds the tag.</summary>
        public bool Contains(DicomTag tag) => items.ContainsKey(tag.Card);

        /// <summary>The element or sequence of the tag.</summary>
        public DcmItem GetItem(DicomTag tag) => items.TryGetValue(tag.Card, out var item) ? item : null;

        /// <summary>The element of the tag (null for a sequence).</summary>
        public DcmElement GetElement(DicomTag tag) => GetItem(tag) as DcmElement;

        /// <summary>The sequence of the tag.</summary>
        public DcmItemSequence GetSQ(DicomTag tag) => GetItem(tag) as DcmItemSequence;

        /// <summary>The SL element of the tag.</summary>
        public DcmValueElement<int> GetSL(DicomTag tag) => GetItem(tag) as DcmValueElement<int>;

        /// <summary>The FL element of the tag.</summary>
        public DcmValueElement<float> GetFL(DicomTag tag) => GetItem(tag) as DcmValueElement<float>;

        /// <summary>The UN (or OB) element of the tag.</summary>
        public DcmValueElement<byte> GetUN(DicomTag tag) => GetItem(tag) as DcmValueElement<byte>;

        /// <summary>The CS element of the tag.</summary>
        public DcmMultiStringElement GetCS(DicomTag tag) => GetItem(tag) as DcmMultiStringElement;

        /// <summary>The SH element of the tag.</summary>
        public DcmMultiStringElement GetSH(DicomTag tag) => GetItem(tag) as DcmMultiStringElement;

        /// <summary>The LO element of the tag.</summary>
        public DcmMultiStringElement GetLO(DicomTag tag) => GetItem(tag) as DcmMultiStringElement;

        /// <summary>The DS element of the tag.</summary>
        public DcmMultiStringElement GetDS(DicomTag tag) => GetItem(tag) as DcmMultiStringElement;

        /// <summary>The IS element of the tag.</summary>
        public DcmMultiStringElement GetIS(DicomTag tag) => GetItem(tag) as DcmMultiStringElement;

        /// <summary>The value of the tag as a UID.</summary>
        public DicomUID GetUID(DicomTag tag)
        {
            var e = GetElement(tag);
            return e == null ? null : new DicomUID(e.GetValueString());
        }

        /// <summary>The value string of the tag, or defaultValue when the dataset lacks it.</summary>
        public string GetString(DicomTag tag, string defaultValue)
        {
            var e = GetElement(tag);
            return e == null ? defaultValue : e.GetValueString();
        }
        #endregion

        #region Changes
        /// <summary>Adds an empty element (a sequence for SQ); false when the tag is already there.</summary>
        public bool AddElement(DicomTag tag, DicomVR vr)
        {
            if (Contains(tag)) return false;
            AddItem(vr == DicomVR.SQ ? new DcmItemSequence(tag) : (DcmItem)DcmElement.Create(tag, vr));
            return true;
        }

        /// <summary>Adds the element or sequence, replacing any of the same tag; the object itself is kept.</summary>
        public void AddItem(DcmItem item) => items[item.Tag.Card] = item;

        /// <summary>
        /// Adds the element (with the dictionary's VR, UN for an unknown tag) when it is missing,
        /// and sets its value in any case: a string ('\' between values), a number (invariant
        /// culture, within the VR's length) or a DicomUID; null gives an empty value.
        /// </summary>
        public void AddElementWithValue(DicomTag tag, object value)
        {
            AddElement(tag, DcmDictionary.GetVR(tag) ?? DicomVR.UN);
            var e = GetElement(tag);
            switch (value)
            {
                case null: e.SetValueString(""); break;
                case string s: e.SetValueString(s); break;
                case DicomUID uid: e.SetValueString(uid.UID); break;
                case IConvertible number: e.SetValueString(e.FormatNumber(number)); break;
                default: e.SetValueString(value.ToString()); break;
            }
        }

        /// <summary>Same as AddElementWithValue with a string.</summary>
        public void AddElementWithValueString(DicomTag tag, string value) => AddElementWithValue(tag, value);

        /// <summary>Same as AddElementWithValue with a string.</summary>
        public void SetString(DicomTag tag, string value) => AddElementWithValue(tag, value);
        #endregion
    }
}
