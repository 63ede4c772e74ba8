// Part of the stand-in for the DICOM toolkit (written from its callers in TORVORO.OIS).
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Dicom.Data
{
    /// <summary>Anything a dataset holds: an element or a sequence.</summary>
    public abstract class DcmItem
    {
        /// <summary>Sets tag and VR.</summary>
        private protected DcmItem(DicomTag tag, DicomVR vr)
        {
            Tag = tag;
            VR = vr;
        }

        /// <summary>The tag.</summary>
        internal DicomTag Tag { get; }

        /// <summary>The VR.</summary>
        internal DicomVR VR { get; }
    }

    /// <summary>
    /// An element with a value. The value is kept as the raw little-endian bytes of the file
    /// (text in ISO 8859-1, which keeps every byte as it was); the subclasses give typed access.
    /// </summary>
    public class DcmElement : DcmItem
    {
        /// <summary>The encoding of text values: ISO 8859-1, byte for byte.</summary>
        internal static readonly Encoding Text = Encoding.GetEncoding(28591);

        /// <summary>Creates an element with an empty value.</summary>
        private protected DcmElement(DicomTag tag, DicomVR vr) : base(tag, vr) { }

        /// <summary>The raw value: as read (padding included) or as set (Save adds the padding byte).</summary>
        internal byte[] Data { get; set; } = new byte[0];

        /// <summary>Creates the element class that fits the VR.</summary>
        internal static DcmElement Create(DicomTag tag, DicomVR vr)
        {
            if (vr.IsText) return vr.IsSingleText ? new DcmStringElement(tag, vr) : new DcmMultiStringElement(tag, vr);
            switch (vr.Name)
            {
                case "FL": case "OF": return new DcmValueElement<float>(tag, vr);
                case "FD": case "OD": return new DcmValueElement<double>(tag, vr);
                case "SL": return new DcmValueElement<int>(tag, vr);
                case "SS": return new DcmValueElement<short>(tag, vr);
                case "UL": case "OL": return new DcmValueElement<uint>(tag, vr);
                case "US": case "OW": case "AT": return new DcmValueElement<ushort>(tag, vr);
                case "SV": return new DcmValueElement<long>(tag, vr);
                case "UV": case "OV": return new DcmValueElement<ulong>(tag, vr);
                default: return new DcmValueElement<byte>(tag, vr); // OB, UN
            }
        }

        /// <summary>The VR that decides how the value reads: the dictionary's for a UN element of a known tag.</summary>
        private DicomVR ValueVR => VR == DicomVR.UN ? DcmDictionary.GetVR(Tag) ?? VR : VR;

        /// <summary>
        /// The value as text: values joined with '\', padding trimmed, binary numbers in the
        /// invariant culture (UN and OB: the bytes as numbers, unless the dictionary knows the tag
        /// as text).
        /// </summary>
        public string GetValueString()
        {
            var vr = ValueVR;
            if (vr.IsText)
            {
                var s = Text.GetString(Data);
                return vr.IsSingleText ? s.TrimEnd(' ', '\0')
                    : string.Join("\\", s.Split('\\').Select(v => v.Trim(' ', '\0')));
            }
            if (vr == DicomVR.SQ || vr == DicomVR.UN || vr == DicomVR.OB) return Join(Data);
            switch (vr.Name)
            {
                case "FL": case "OF": return Join(Values<float>());
                case "FD": case "OD": return Join(Values<double>());
                case "SL": return Join(Values<int>());
                case "SS": return Join(Values<short>());
                case "UL": case "OL": return Join(Values<uint>());
                case "SV": return Join(Values<long>());
                case "UV": case "OV": return Join(Values<ulong>());
                default: return Join(Values<ushort>()); // US, OW, AT
            }
        }

        /// <summary>
        /// Sets the value from text ('\' between values): the text's bytes for text VRs (a DS
        /// value longer than 16 characters is shortened), numbers parsed in the invariant culture
        /// for binary VRs, and for UN and OB the text's bytes.
        /// </summary>
        internal void SetValueString(string value)
        {
            value = value ?? "";
            var vr = ValueVR;
            if (vr.IsText || vr == DicomVR.UN || vr == DicomVR.OB || vr == DicomVR.SQ)
            {
                if (vr == DicomVR.DS) value = string.Join("\\", value.Split('\\').Select(FitDecimalString));
                Data = Text.GetBytes(value);
                return;
            }
            var parts = value.Length == 0 ? new string[0] : value.Split('\\');
            var inv = CultureInfo.InvariantCulture;
            switch (vr.Name)
            {
                case "FL": case "OF": Data = Bytes(parts.Select(p => float.Parse(p, inv)).ToArray()); break;
                case "FD": case "OD": Data = Bytes(parts.Select(p => double.Parse(p, inv)).ToArray()); break;
                case "SL": Data = Bytes(parts.Select(p => int.Parse(p, inv)).ToArray()); break;
                case "SS": Data = Bytes(parts.Select(p => short.Parse(p, inv)).ToArray()); break;
                case "UL": case "OL": Data = Bytes(parts.Select(p => uint.Parse(p, inv)).ToArray()); break;
                case "SV": Data = Bytes(parts.Select(p => long.Parse(p, inv)).ToArray()); break;
                case "UV": case "OV": Data = Bytes(parts.Select(p => ulong.Parse(p, inv)).ToArray()); break;
                default: Data = Bytes(parts.Select(p => ushort.Parse(p, inv)).ToArray()); break;
            }
        }

        /// <summary>A number as the text of this element's VR: at most 16 characters for DS, rounded for IS.</summary>
        internal string FormatNumber(IConvertible number)
        {
            var inv = CultureInfo.InvariantCulture;
            var vr = ValueVR;
            if (number is double || number is float || number is decimal)
            {
                var d = number.ToDouble(inv);
                if (vr == DicomVR.IS) return Math.Round(d).ToString("0", inv);
                return vr == DicomVR.DS ? FitDecimalString(d) : d.ToString("R", inv);
            }
            return number.ToString(inv);
        }

        #region Helpers
        /// <summary>A DS value of over 16 characters that is a number, written again within 16.</summary>
        private static string FitDecimalString(string value)
        {
            return value.Trim().Length > 16 && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)
                ? FitDecimalString(d) : value;
        }

        private static string FitDecimalString(double d)
        {
            var s = d.ToString("R", CultureInfo.InvariantCulture);
            for (int digits = 15; s.Length > 16 && digits > 0; digits--)
                s = d.ToString("G" + digits, CultureInfo.InvariantCulture);
            return s;
        }

        private static string Join<T>(T[] values) where T : IFormattable
            => string.Join("\\", values.Select(v => v.ToString(null, CultureInfo.InvariantCulture)));

        /// <summary>The raw value as an array of T (little-endian).</summary>
        internal T[] Values<T>() where T : struct
        {
            var values = new T[Data.Length / Buffer.ByteLength(new T[1])];
            Buffer.BlockCopy(Data, 0, values, 0, Buffer.ByteLength(values));
            return values;
        }

        /// <summary>The raw little-endian bytes of an array of T.</summary>
        internal static byte[] Bytes<T>(T[] values) where T : struct
        {
            var data = new byte[Buffer.ByteLength(values)];
            Buffer.BlockCopy(values, 0, data, 0, data.Length);
            return data;
        }
        #endregion
    }

    /// <summary>An element of a text VR (LT, ST, UT, UR; the multi-valued ones derive from it).</summary>
    public class DcmStringElement : DcmElement
    {
        internal DcmStringElement(DicomTag tag, DicomVR vr) : base(tag, vr) { }

        /// <summary>Sets the values (joined with '\').</summary>
        public void SetValues(string[] values) => SetValueString(string.Join("\\", values));
    }

    /// <summary>An element of a text VR that may hold several values (AE, CS, DA, DS, IS, LO, PN, SH, TM, UI, ...).</summary>
    public class DcmMultiStringElement : DcmStringElement
    {
        internal DcmMultiStringElement(DicomTag tag, DicomVR vr) : base(tag, vr) { }
    }

    /// <summary>An element of binary values: float (FL), double (FD), Int32 (SL), byte (OB, UN), ...</summary>
    public class DcmValueElement<T> : DcmElement where T : struct
    {
        internal DcmValueElement(DicomTag tag, DicomVR vr) : base(tag, vr) { }

        /// <summary>Sets the values.</summary>
        public void SetValues(T[] values) => Data = Bytes(values);

        /// <summary>The first value (default(T) when there is none).</summary>
        public T GetValue()
        {
            var values = Values<T>();
            return values.Length > 0 ? values[0] : default(T);
        }
    }
}
