// Part of the stand-in for the DICOM toolkit (written from its callers in TORVORO.OIS).
namespace Dicom.Codec
{
    /// <summary>
    /// Codec registration. The stand-in has no codecs: it reads only Implicit and Explicit VR
    /// Little Endian, and Load throws NotSupportedException for any other transfer syntax.
    /// </summary>
    public static class DicomCodec
    {
        /// <summary>Does nothing: there are no built-in codecs.</summary>
        public static void RegisterCodecs() { }

        /// <summary>Does nothing: external codec assemblies are not loaded.</summary>
        public static void RegisterExternalCodecs(string path, string pattern) { }
    }
}
