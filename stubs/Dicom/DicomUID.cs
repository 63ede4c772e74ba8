// Part of the stand-in for the DICOM toolkit (written from its callers in TORVORO.OIS).
using System;
using System.Numerics;

namespace Dicom.Data
{
    /// <summary>A DICOM unique identifier.</summary>
    public sealed class DicomUID
    {
        /// <summary>Wraps the UID text.</summary>
        internal DicomUID(string uid) => UID = uid;

        /// <summary>The UID text, e.g. "1.2.840.10008.1.2.1".</summary>
        public string UID { get; }

        /// <summary>A new UID of the form 2.25.N, N the decimal value of a random UUID (PS3.5 B.2).</summary>
        public static DicomUID Generate()
        {
            var bytes = Guid.NewGuid().ToByteArray();
            Array.Resize(ref bytes, 17); // a trailing zero byte keeps the number positive
            return new DicomUID("2.25." + new BigInteger(bytes));
        }

        /// <summary>The UID text.</summary>
        public override string ToString() => UID;

        /// <summary>RT Beams Treatment Record Storage (SOP class).</summary>
        public static readonly DicomUID RTBeamsTreatmentRecordStorage = new DicomUID("1.2.840.10008.5.1.4.1.1.481.4");

        /// <summary>Explicit VR Little Endian (transfer syntax).</summary>
        public static readonly DicomUID ExplicitVRLittleEndian = new DicomUID("1.2.840.10008.1.2.1");

        /// <summary>Implicit VR Little Endian (transfer syntax).</summary>
        internal static readonly DicomUID ImplicitVRLittleEndian = new DicomUID("1.2.840.10008.1.2");
    }
}
