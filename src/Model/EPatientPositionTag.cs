namespace TORVORO.Model
{
    /// <summary>
    /// Patient positions of the plan's PatientPosition (0018,5100) that CoordinateTransformation handles.
    /// </summary>
    public enum EPatientPositionTag
    {
        HFS,
        HFP,
        HFDR,
        HFDL,
        HFPR,
        FFS,
        FFDR,
        FFP,
        FFDL
    }
}
