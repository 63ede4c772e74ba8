// Part of the stand-in for the DICOM toolkit (written from its callers in TORVORO.OIS).
using System;
using System.IO;
using System.Text;

namespace Dicom.Data
{
    /// <summary>
    /// A DICOM file (PS3.10): file meta information and dataset. Load reads Implicit and
    /// Explicit VR Little Endian files; Save writes Explicit VR Little Endian.
    /// </summary>
    public class DicomFileFormat
    {
        private const uint Undefined = 0xFFFFFFFF;
        private const uint ItemTag = 0xFFFEE000, ItemDelimiter = 0xFFFEE00D, SequenceDelimiter = 0xFFFEE0DD;
        private static readonly DicomTag GroupLengthTag = new DicomTag(0x0002, 0x0000);

        /// <summary>An empty file, to Load into.</summary>
        public DicomFileFormat() { }

        /// <summary>A file of this dataset with empty meta information; the bool is accepted and not used.</summary>
        public DicomFileFormat(DcmDataset dataset, bool unused)
        {
            Dataset = dataset;
        }

        /// <summary>The dataset.</summary>
        public DcmDataset Dataset { get; private set; } = new DcmDataset();

        /// <summary>The file meta information (group 0002).</summary>
        public DcmFileMetaInfo FileMetaInfo { get; private set; } = new DcmFileMetaInfo();

        #region Load
        /// <summary>Reads the file with the default options.</summary>
        public void Load(string path) => Load(path, null, DicomReadOptions.Default);

        /// <summary>Reads the file; a stop tag ends the top-level dataset before the first tag at or past it.</summary>
        public void Load(string path, DicomTag stopTag, DicomReadOptions options) => Load(path, stopTag, options, false, false);

        /// <summary>
        /// Reads the file: 128-byte preamble, "DICM", the group 0002 meta information (Explicit VR
        /// Little Endian), then the dataset in the transfer syntax the meta names. Throws
        /// NotSupportedException for a transfer syntax other than Implicit or Explicit VR Little
        /// Endian. The two bools are accepted and not used.
        /// </summary>
        public void Load(string path, DicomTag stopTag, DicomReadOptions options, bool unused1, bool unused2)
        {
            var reader = new Reader(File.ReadAllBytes(path), options);
            if (reader.Data.Length < 132 || Encoding.ASCII.GetString(reader.Data, 128, 4) != "DICM")
                throw new InvalidDataException(path + " is not a DICOM file: no 'DICM' after the 128-byte preamble.");
            reader.Position = 132;
            var meta = new DcmFileMetaInfo();
            reader.ReadDataset(meta, reader.Data.Length, true, new DicomTag(0x0003, 0x0000));

            var syntax = meta.GetString(DicomTags.TransferSyntaxUID, "");
            bool explicitVR;
            if (syntax == DicomUID.ExplicitVRLittleEndian.UID) explicitVR = true;
            else if (syntax == DicomUID.ImplicitVRLittleEndian.UID) explicitVR = false;
            else throw new NotSupportedException("Cannot read " + path + ": its transfer syntax " + syntax +
                " is not supported. This stand-in for the DICOM toolkit reads only Implicit VR Little Endian " +
                "(1.2.840.10008.1.2) and Explicit VR Little Endian (1.2.840.10008.1.2.1).");

            var dataset = new DcmDataset();
            reader.ReadDataset(dataset, reader.Data.Length, explicitVR, stopTag);
            FileMetaInfo = meta;
            Dataset = dataset;
        }

        private sealed class Reader
        {
            private readonly DicomReadOptions options;

            public Reader(byte[] data, DicomReadOptions options)
            {
                Data = data;
                this.options = options;
            }

            public byte[] Data { get; }
            public int Position { get; set; }

            private ushort U16() { var v = BitConverter.ToUInt16(Data, Position); Position += 2; return v; }
            private uint U32() { var v = BitConverter.ToUInt32(Data, Position); Position += 4; return v; }
            private uint PeekTag() => ((uint)BitConverter.ToUInt16(Data, Position) << 16) | BitConverter.ToUInt16(Data, Position + 2);

            /// <summary>
            /// Reads elements into the dataset until end, an item delimiter (consumed) or a tag at
            /// or past stopTag.
            /// </summary>
            public void ReadDataset(DcmDataset dataset, long end, bool explicitVR, DicomTag stopTag)
            {
                while (Position + 8 <= end)
                {
                    uint card = PeekTag();
                    if (card == ItemDelimiter) { Position += 8; return; }
                    if (stopTag != null && card >= stopTag.Card) return;
                    dataset.AddItem(ReadElement(explicitVR));
                }
            }

            private DcmItem ReadElement(bool explicitVR)
            {
                var tag = new DicomTag(U16(), U16());
                DicomVR vr;
                uint length;
                if (explicitVR)
                {
                    var name = Encoding.ASCII.GetString(Data, Position, 2);
                    Position += 2;
                    vr = DicomVR.Lookup(name) ?? throw new InvalidDataException($"Unknown VR '{name}' at {tag}.");
                    if (vr.LongLength) { Position += 2; length = U32(); }
                    else length = U16();
                }
                else
                {
                    vr = DcmDictionary.GetVR(tag) ?? DicomVR.UN;
                    length = U32();
                }
                bool implicitSequence = !explicitVR;
                if (vr == DicomVR.UN)
                {
                    var known = DcmDictionary.GetVR(tag);
                    if (explicitVR && known != null && (options & DicomReadOptions.UseDictionaryForExplicitUN) != 0)
                        vr = known;
                    else if ((tag.Group & 1) == 1 && tag.Element >= 0x0010 && tag.Element <= 0x00FF
                             && (options & DicomReadOptions.ForcePrivateCreatorToLO) != 0)
                        vr = DicomVR.LO;
                    implicitSequence = true; // a UN sequence is encoded in Implicit VR Little Endian (PS3.5 6.2.2)
                }
                if (vr == DicomVR.SQ || length == Undefined) return ReadSequence(tag, length, explicitVR && !implicitSequence);

                var element = DcmElement.Create(tag, vr);
                element.Data = new byte[length];
                Array.Copy(Data, Position, element.Data, 0, length);
                Position += (int)length;
                return element;
            }

            private DcmItemSequence ReadSequence(DicomTag tag, uint length, bool explicitVR)
            {
                var sequence = new DcmItemSequence(tag);
                long end = length == Undefined ? Data.Length : Position + length;
                while (Position + 8 <= end)
                {
                    uint card = PeekTag();
                    Position += 4;
                    uint itemLength = U32();
                    if (card == SequenceDelimiter) break;
                    if (card != ItemTag) throw new InvalidDataException($"Expected an item in sequence {tag}.");
                    var item = new DcmItemSequenceItem();
                    ReadDataset(item.Dataset, itemLength == Undefined ? Data.Length : Position + itemLength, explicitVR, null);
                    sequence.AddSequenceItem(item);
                }
                return sequence;
            }
        }
        #endregion

        #region Save
        /// <summary>
        /// Writes the file in Explicit VR Little Endian: preamble, "DICM", the meta information
        /// (with its group length, the version 00 01 and the transfer syntax set), then the
        /// dataset with sequences and items of undefined length. Group length elements of the
        /// dataset are left out. The options and the bool are accepted and not used.
        /// </summary>
        public void Save(string path, DicomWriteOptions options, bool unused)
        {
            if (FileMetaInfo.FileMetaInformationVersion == null) FileMetaInfo.FileMetaInformationVersion = DcmFileMetaInfo.Version;
            FileMetaInfo.AddElementWithValue(DicomTags.TransferSyntaxUID, DicomUID.ExplicitVRLittleEndian);

            var meta = new MemoryStream();
            var metaWriter = new BinaryWriter(meta);
            foreach (var item in FileMetaInfo.Items)
                if (item.Tag.Card != GroupLengthTag.Card) WriteItem(metaWriter, item);

            using (var file = new BinaryWriter(File.Create(path)))
            {
                file.Write(new byte[128]);
                file.Write(Encoding.ASCII.GetBytes("DICM"));
                WriteHeader(file, GroupLengthTag, DicomVR.UL, 4);
                file.Write((uint)meta.Length);
                file.Write(meta.ToArray());
                foreach (var item in Dataset.Items)
                    if (item.Tag.Element != 0x0000) WriteItem(file, item);
            }
        }

        private static void WriteItem(BinaryWriter w, DcmItem item)
        {
            if (item is DcmItemSequence sequence)
            {
                WriteHeader(w, item.Tag, DicomVR.SQ, Undefined);
                foreach (var sequenceItem in sequence.SequenceItems)
                {
                    WriteDelimiter(w, ItemTag, Undefined);
                    foreach (var inner in sequenceItem.Dataset.Items)
                        if (inner.Tag.Element != 0x0000) WriteItem(w, inner);
                    WriteDelimiter(w, ItemDelimiter, 0);
                }
                WriteDelimiter(w, SequenceDelimiter, 0);
                return;
            }
            var data = ((DcmElement)item).Data;
            bool pad = data.Length % 2 == 1;
            WriteHeader(w, item.Tag, item.VR, (uint)(data.Length + (pad ? 1 : 0)));
            w.Write(data);
            if (pad) w.Write(item.VR.IsText && item.VR != DicomVR.UI ? (byte)' ' : (byte)0);
        }

        private static void WriteHeader(BinaryWriter w, DicomTag tag, DicomVR vr, uint length)
        {
            w.Write(tag.Group);
            w.Write(tag.Element);
            w.Write(Encoding.ASCII.GetBytes(vr.Name));
            if (vr.LongLength) { w.Write((ushort)0); w.Write(length); }
            else w.Write((ushort)length);
        }

        private static void WriteDelimiter(BinaryWriter w, uint card, uint length)
        {
            w.Write((ushort)(card >> 16));
            w.Write((ushort)card);
            w.Write(length);
        }
        #endregion
    }
}
