/*
 * Defines the XML shape of a local tolerance table, with a root element holding one child element
 * per machine axis, and each child carrying default, min and max values as attributes. Every child
 * class has the same pattern: three private double fields with initial values, exposed through
 * properties that read and write them unchanged. A new root object, like the one
 * DicomDataSetConfig creates, builds only GantryAngleTolerance, so the other nine properties stay
 * null until assigned. XmlSerializer leaves null children out of the output, and on reading it
 * leaves them null when their element is missing.
 */
using System;

using System.Xml.Serialization;

namespace TORVORO.OIS
{
    /// <summary>
    /// LocalToleranceTable to corresspomding xml
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "LocalToleranceTable")]
    public class LocalToleranceTable
    {
        /// <summary>
        /// 为保护机架
        /// </summary>
        public GantryAngleTolerance GantryAngleTolerance { get; set; } = new GantryAngleTolerance();

        /// <summary>
        /// 为保护准直器
        /// </summary>
        public CollimatorAngleTolerance CollimatorAngleTolerance { get; set; }

        /// <summary>
        /// 为保护MLC
        /// </summary>
        public MLCXPositionTolerance MLCXPositionTolerance { get; set; }

        /// <summary>
        /// 为保护X1
        /// </summary>
        public JawX1PositionTolerance JawX1PositionTolerance { get; set; }

        /// <summary>
        /// 为保护X2
        /// </summary>
        public JawX2PositionTolerance JawX2PositionTolerance { get; set; }

        /// <summary>
        /// 为保护Y1
        /// </summary>
        public JawY1PositionTolerance JawY1PositionTolerance { get; set; }

        /// <summary>
        /// 为保护Y2
        /// </summary>
        public JawY2PositionTolerance JawY2PositionTolerance { get; set; }

        /// <summary>
        /// 为保护Lateral，采集的单位为mm
        /// </summary>
        public CouchLateralPositionTolerance CouchLateralPositionTolerance { get; set; }

        /// <summary>
        /// 为保护Longitudinal，采集的单位为mm
        /// </summary>
        public CouchLongitudinalPositionTolerance CouchLongitudinalPositionTolerance { get; set; }

        /// <summary>
        /// 为保护Vertical，采集的单位为mm
        /// </summary>
        public CouchVerticalPositionTolerance CouchVerticalPositionTolerance { get; set; }
    }

    /// <summary>
    /// 为保护机架
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "GantryAngleTolerance")]
    public class GantryAngleTolerance
    {
        /// <summary>
        /// XmlSerializer builds this object through its parameterless constructor before it applies
        /// attributes, so any attribute missing from the XML keeps these starting values. For
        /// example, reading &lt;GantryAngleTolerance default="0.8" /&gt; gives Default 0.8, Min 0.5
        /// and Max 1.0.
        /// </summary>
        double m_Default = 0.5; double m_Min = 0.5; double m_Max = 1.0;
        /// <summary>
        /// Attribute names are matched case-sensitively. An attribute written as Default="0.8"
        /// would not match "default", so Default would stay 0.5.
        /// </summary>
        [XmlAttribute(AttributeName = "default")]
        public double Default
        {
            get { return m_Default; }
            // The value is stored as given. Nothing here keeps Default between Min and Max or Min
            // below Max, so a caller that depends on that order has to check it.
            set { m_Default = value; }
        }
        [XmlAttribute(AttributeName = "min")]
        public double Min
        {   
            get { return m_Min; }
            set { m_Min = value; }
        }
        [XmlAttribute(AttributeName = "max")]
        public double Max
        {
            get { return m_Max; }
            set { m_Max = value; }
        }
    }

    /// <summary>
    /// 为保护准直器
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "CollimatorAngleTolerance")]
    public class CollimatorAngleTolerance
    {
        /// <summary>
        /// These start at the same numbers as the gantry tolerance but live in their own fields.
        /// Changing the gantry values, or these, does not affect the other class.
        /// </summary>
        double m_Default = 0.5; double m_Min = 0.5; double m_Max = 1.0;
        /// <summary>
        /// 获取或设置Default参数
        /// </summary>
        [XmlAttribute(AttributeName = "default")]
        public double Default {
            get { return m_Default; }
            set { m_Default = value; }
        }
        /// <summary>
        /// 获取或设置下限
        /// </summary>
        [XmlAttribute(AttributeName = "min")]
        public double Min {
            get { return m_Min; }
            // Min can be set above Max, for example Min 2 with Max 1. It is then serialized
            // exactly as set.
            set { m_Min = value; }
        }
        /// <summary>
        /// 获取或设置上限
        /// </summary>
        [XmlAttribute(AttributeName = "max")]
        public double Max {
            get { return m_Max; }
            set { m_Max = value; }
        }
    }

    /// <summary>
    /// 为保护MLC
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "MLCXPositionTolerance")]
    public class MLCXPositionTolerance
    {
        /// <summary>
        /// The MLC tolerance starts with Default equal to Min (2) and Max at 5. An element with
        /// only max="4" gives 2, 2, 4.
        /// </summary>
        double m_Default = 2; double m_Min = 2; double m_Max = 5;
        /// <summary>
        /// 获取或设置Default参数
        /// </summary>
        [XmlAttribute(AttributeName = "default")]
        public double Default {
            get { return m_Default; }
            // Setting Default to 6 while Max stays 5 is accepted and written out as default="6".
            set { m_Default = value; }
        }
        /// <summary>
        /// 获取或设置下限
        /// </summary>
        [XmlAttribute(AttributeName = "min")]
        public double Min {
            get { return m_Min; }
            set { m_Min = value; }
        }
        /// <summary>
        /// 获取或设置上限
        /// </summary>
        [XmlAttribute(AttributeName = "max")]
        public double Max {
            get { return m_Max; }
            set { m_Max = value; }
        }
    }

    /// <summary>
    /// 为保护X1
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "JawX1PositionTolerance")]
    public class JawX1PositionTolerance
    {
        /// <summary>
        /// Each jaw has its own class with the same 2/2/5 start values. The XmlType name is what
        /// separates X1 from X2, Y1 and Y2 in the XML, so editing these numbers changes only the X1
        /// fallbacks.
        /// </summary>
        double m_Default = 2; double m_Min = 2; double m_Max = 5;
        /// <summary>
        /// 获取或设置Default参数
        /// </summary>
        [XmlAttribute(AttributeName = "default")]
        public double Default {
            get { return m_Default; }
            set { m_Default = value; }
        }
        /// <summary>
        /// 获取或设置下限
        /// </summary>
        [XmlAttribute(AttributeName = "min")]
        public double Min {
            get { return m_Min; }
            set { m_Min = value; }
        }
        /// <summary>
        /// 获取或设置上限
        /// </summary>
        [XmlAttribute(AttributeName = "max")]
        public double Max {
            get { return m_Max; }
            set { m_Max = value; }
        }
    }

    /// <summary>
    /// 为保护X2
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "JawX2PositionTolerance")]
    public class JawX2PositionTolerance
    {
        /// <summary>
        /// A twin of the X1 tolerance. It has its own fields and the element name
        /// JawX2PositionTolerance, so X1 and X2 values never share state.
        /// </summary>
        double m_Default = 2; double m_Min = 2; double m_Max = 5;
        /// <summary>
        /// 获取或设置Default参数
        /// </summary>
        [XmlAttribute(AttributeName = "default")]
        public double Default {
            get { return m_Default; }
            set { m_Default = value; }
        }
        /// <summary>
        /// 获取或设置下限
        /// </summary>
        [XmlAttribute(AttributeName = "min")]
        public double Min {
            get { return m_Min; }
            set { m_Min = value; }
        }
        /// <summary>
        /// 获取或设置上限
        /// </summary>
        [XmlAttribute(AttributeName = "max")]
        public double Max {
            get { return m_Max; }
            set { m_Max = value; }
        }
    }

    /// <summary>
    /// 为保护Y1
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "JawY1PositionTolerance")]
    public class JawY1PositionTolerance
    {
        /// <summary>
        /// Y1 follows the same 2/2/5 pattern. If its element is absent from the XML, the root
        /// property stays null instead of taking these values.
        /// </summary>
        double m_Default = 2; double m_Min = 2; double m_Max = 5;
        /// <summary>
        /// 获取或设置Default参数
        /// </summary>
        [XmlAttribute(AttributeName = "default")]
        public double Default {
            get { return m_Default; }
            set { m_Default = value; }
        }
        /// <summary>
        /// 获取或设置下限
        /// </summary>
        [XmlAttribute(AttributeName = "min")]
        public double Min {
            get { return m_Min; }
            set { m_Min = value; }
        }
        /// <summary>
        /// 获取或设置上限
        /// </summary>
        [XmlAttribute(AttributeName = "max")]
        public double Max {
            get { return m_Max; }
            set { m_Max = value; }
        }
    }

    /// <summary>
    /// 为保护Y2
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "JawY2PositionTolerance")]
    public class JawY2PositionTolerance
    {
        /// <summary>
        /// Y2 is the last jaw tolerance. Its values are read and written only through the three
        /// attributes below.
        /// </summary>
        double m_Default = 2; double m_Min = 2; double m_Max = 5;
        /// <summary>
        /// 获取或设置Default参数
        /// </summary>
        [XmlAttribute(AttributeName = "default")]
        public double Default {
            get { return m_Default; }
            set { m_Default = value; }
        }
        /// <summary>
        /// 获取或设置下限
        /// </summary>
        [XmlAttribute(AttributeName = "min")]
        public double Min {
            get { return m_Min; }
            set { m_Min = value; }
        }
        /// <summary>
        /// 获取或设置上限
        /// </summary>
        [XmlAttribute(AttributeName = "max")]
        public double Max {
            get { return m_Max; }
            set { m_Max = value; }
        }
    }

    /// <summary>
    /// 为保护Lateral
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "CouchLateralPositionTolerance")]
    public class CouchLateralPositionTolerance
    {
        /// <summary>
        /// The couch lateral tolerance also starts at 2/2/5. A partial element such as
        /// &lt;CouchLateralPositionTolerance min="1" /&gt; gives Default 2, Min 1 and Max 5.
        /// </summary>
        double m_Default = 2; double m_Min = 2; double m_Max = 5;
        /// <summary>
        /// 获取或设置Default参数
        /// </summary>
        [XmlAttribute(AttributeName = "default")]
        public double Default {
            get { return m_Default; }
            set { m_Default = value; }
        }
        /// <summary>
        /// 获取或设置下限
        /// </summary>
        [XmlAttribute(AttributeName = "min")]
        public double Min {
            get { return m_Min; }
            set { m_Min = value; }
        }
        /// <summary>
        /// 获取或设置上限
        /// </summary>
        [XmlAttribute(AttributeName = "max")]
        public double Max {
            get { return m_Max; }
            set { m_Max = value; }
        }
    }

    /// <summary>
    /// 为保护Longitudinal，
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "CouchLongitudinalPositionTolerance")]
    public class CouchLongitudinalPositionTolerance
    {
        /// <summary>
        /// The longitudinal tolerance keeps its own copy of the 2/2/5 start values, separate from
        /// the lateral and vertical ones.
        /// </summary>
        double m_Default = 2; double m_Min = 2; double m_Max = 5;
        /// <summary>
        /// 获取或设置Default参数
        /// </summary>
        [XmlAttribute(AttributeName = "default")]
        public double Default {
            get { return m_Default; }
            set { m_Default = value; }
        }
        /// <summary>
        /// 获取或设置下限
        /// </summary>
        [XmlAttribute(AttributeName = "min")]
        public double Min {
            get { return m_Min; }
            set { m_Min = value; }
        }
        /// <summary>
        /// 获取或设置上限
        /// </summary>
        [XmlAttribute(AttributeName = "max")]
        public double Max {
            get { return m_Max; }
            set { m_Max = value; }
        }
    }

    /// <summary>
    /// 为保护Vertical
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "CouchVerticalPositionTolerance")]
    public class CouchVerticalPositionTolerance
    {
        /// <summary>
        /// The vertical tolerance is the last of the ten children of the root. Like the others
        /// except the gantry, it exists only when it is assigned or read from XML.
        /// </summary>
        double m_Default = 2; double m_Min = 2; double m_Max = 5;
        /// <summary>
        /// 获取或设置Default参数
        /// </summary>
        [XmlAttribute(AttributeName = "default")]
        public double Default {
            get { return m_Default; }
            set { m_Default = value; }
        }
        /// <summary>
        /// 获取或设置下限
        /// </summary>
        [XmlAttribute(AttributeName = "min")]
        public double Min {
            get { return m_Min; }
            set { m_Min = value; }
        }
        /// <summary>
        /// 获取或设置上限
        /// </summary>
        [XmlAttribute(AttributeName = "max")]
        public double Max {
            get { return m_Max; }
            // The setter has no side effects, so a value set here is also the value that Max
            // returns and that serialization writes.
            set { m_Max = value; } 
        }
    }
}
