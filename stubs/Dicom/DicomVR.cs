// Part of the stand-in for the DICOM toolkit (written from its callers in TORVORO.OIS).
using System.Collections.Generic;

namespace Dicom.Data
{
    /// <summary>A value representation (PS3.5 6.2).</summary>
    public sealed class DicomVR
    {
        private static readonly Dictionary<string, DicomVR> ByName = new Dictionary<string, DicomVR>();

        private DicomVR(string name, bool longLength, bool text)
        {
            Name = name;
            LongLength = longLength;
            IsText = text;
            ByName[name] = this;
        }

        /// <summary>The two-letter code.</summary>
        internal string Name { get; }

        /// <summary>True for the VRs whose explicit-VR header has 2 reserved bytes and a 32-bit length.</summary>
        internal bool LongLength { get; }

        /// <summary>True for the VRs whose value is text (the rest are binary or SQ).</summary>
        internal bool IsText { get; }

        /// <summary>True for the text VRs that hold one value, in which '\' is an ordinary character.</summary>
        internal bool IsSingleText => Name == "LT" || Name == "ST" || Name == "UT" || Name == "UR";

        /// <summary>The VR of this code, or null.</summary>
        internal static DicomVR Lookup(string name) => ByName.TryGetValue(name, out var vr) ? vr : null;

        /// <summary>The two-letter code.</summary>
        public override string ToString() => Name;

        #region The VRs
        /// <summary>Application Entity.</summary>
        public static readonly DicomVR AE = new DicomVR("AE", false, true);
        /// <summary>Age String.</summary>
        public static readonly DicomVR AS = new DicomVR("AS", false, true);
        /// <summary>Attribute Tag.</summary>
        public static readonly DicomVR AT = new DicomVR("AT", false, false);
        /// <summary>Code String.</summary>
        public static readonly DicomVR CS = new DicomVR("CS", false, true);
        /// <summary>Date.</summary>
        public static readonly DicomVR DA = new DicomVR("DA", false, true);
        /// <summary>Decimal String.</summary>
        public static readonly DicomVR DS = new DicomVR("DS", false, true);
        /// <summary>Date Time.</summary>
        public static readonly DicomVR DT = new DicomVR("DT", false, true);
        /// <summary>Floating Point Single.</summary>
        public static readonly DicomVR FL = new DicomVR("FL", false, false);
        /// <summary>Floating Point Double.</summary>
        public static readonly DicomVR FD = new DicomVR("FD", false, false);
        /// <summary>Integer String.</summary>
        public static readonly DicomVR IS = new DicomVR("IS", false, true);
        /// <summary>Long String.</summary>
        public static readonly DicomVR LO = new DicomVR("LO", false, true);
        /// <summary>Long Text.</summary>
        public static readonly DicomVR LT = new DicomVR("LT", false, true);
        /// <summary>Other Byte.</summary>
        public static readonly DicomVR OB = new DicomVR("OB", true, false);
        /// <summary>Other Double.</summary>
        public static readonly DicomVR OD = new DicomVR("OD", true, false);
        /// <summary>Other Float.</summary>
        public static readonly DicomVR OF = new DicomVR("OF", true, false);
        /// <summary>Other Long.</summary>
        public static readonly DicomVR OL = new DicomVR("OL", true, false);
        /// <summary>Other Very Long.</summary>
        public static readonly DicomVR OV = new DicomVR("OV", true, false);
        /// <summary>Other Word.</summary>
        public static readonly DicomVR OW = new DicomVR("OW", true, false);
        /// <summary>Person Name.</summary>
        public static readonly DicomVR PN = new DicomVR("PN", false, true);
        /// <summary>Short String.</summary>
        public static readonly DicomVR SH = new DicomVR("SH", false, true);
        /// <summary>Signed Long.</summary>
        public static readonly DicomVR SL = new DicomVR("SL", false, false);
        /// <summary>Sequence of Items.</summary>
        public static readonly DicomVR SQ = new DicomVR("SQ", true, false);
        /// <summary>Signed Short.</summary>
        public static readonly DicomVR SS = new DicomVR("SS", false, false);
        /// <summary>Short Text.</summary>
        public static readonly DicomVR ST = new DicomVR("ST", false, true);
        /// <summary>Signed Very Long.</summary>
        public static readonly DicomVR SV = new DicomVR("SV", true, false);
        /// <summary>Time.</summary>
        public static readonly DicomVR TM = new DicomVR("TM", false, true);
        /// <summary>Unlimited Characters.</summary>
        public static readonly DicomVR UC = new DicomVR("UC", true, true);
        /// <summary>Unique Identifier.</summary>
        public static readonly DicomVR UI = new DicomVR("UI", false, true);
        /// <summary>Unsigned Long.</summary>
        public static readonly DicomVR UL = new DicomVR("UL", false, false);
        /// <summary>Unknown.</summary>
        public static readonly DicomVR UN = new DicomVR("UN", true, false);
        /// <summary>Universal Resource Identifier.</summary>
        public static readonly DicomVR UR = new DicomVR("UR", true, true);
        /// <summary>Unsigned Short.</summary>
        public static readonly DicomVR US = new DicomVR("US", false, false);
        /// <summary>Unlimited Text.</summary>
        public static readonly DicomVR UT = new DicomVR("UT", true, true);
        /// <summary>Unsigned Very Long.</summary>
        public static readonly DicomVR UV = new DicomVR("UV", true, false);
        #endregion
    }
}
