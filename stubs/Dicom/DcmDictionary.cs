// Part of the stand-in for the DICOM toolkit (written from its callers in TORVORO.OIS).
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace Dicom.Data
{
    /// <summary>
    /// The data dictionary: the VR of each known tag, used for implicit-VR files. Built in are
    /// the tags of DicomTags; ImportDictionary adds the entries of a DCMTK-style dicom.dic.
    /// </summary>
    public static class DcmDictionary
    {
        private static readonly Dictionary<uint, DicomVR> Entries = new Dictionary<uint, DicomVR>();

        static DcmDictionary() => RuntimeHelpers.RunClassConstructor(typeof(DicomTags).TypeHandle);

        /// <summary>Makes sure the built-in entries (the tags of DicomTags) are loaded.</summary>
        public static void LoadInternalDictionary() { }

        /// <summary>
        /// Adds the entries of a dictionary file in DCMTK's format, one "(gggg,eeee) VR Name ..." a
        /// line; other lines, ranges such as (60xx,3000) and tags already known are skipped.
        /// </summary>
        public static void ImportDictionary(string path)
        {
            var line = new Regex(@"^\s*\(([0-9A-Fa-f]{4}),([0-9A-Fa-f]{4})\)\s+([A-Z]{2})\b");
            foreach (var text in File.ReadLines(path))
            {
                var m = line.Match(text);
                var vr = m.Success ? DicomVR.Lookup(m.Groups[3].Value) : null;
                if (vr == null) continue;
                var tag = new DicomTag(ushort.Parse(m.Groups[1].Value, System.Globalization.NumberStyles.HexNumber),
                                       ushort.Parse(m.Groups[2].Value, System.Globalization.NumberStyles.HexNumber));
                if (!Entries.ContainsKey(tag.Card)) Entries[tag.Card] = vr;
            }
        }

        /// <summary>Adds a built-in entry (called by DicomTags).</summary>
        internal static void Register(DicomTag tag, DicomVR vr) => Entries[tag.Card] = vr;

        /// <summary>The VR of a tag, or null when the dictionary does not know it.</summary>
        internal static DicomVR GetVR(DicomTag tag) => Entries.TryGetValue(tag.Card, out var vr) ? vr : null;
    }
}
