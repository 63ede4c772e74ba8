// Part of the stand-in for the DICOM toolkit (written from its callers in TORVORO.OIS).
using System;

namespace Dicom
{
    /// <summary>How DicomFileFormat.Load reads a file.</summary>
    [Flags]
    public enum DicomReadOptions
    {
        /// <summary>No option.</summary>
        None = 0,
        /// <summary>Accepted; the stand-in always reads the whole file.</summary>
        ReadLargeOnDemand = 1,
        /// <summary>An explicit-VR element marked UN whose tag the dictionary knows gets the dictionary's VR.</summary>
        UseDictionaryForExplicitUN = 2,
        /// <summary>Accepted; no effect.</summary>
        AllowSeekingForContext = 4,
        /// <summary>A private creator element (gggg,0010-00FF, gggg odd) of unknown VR is read as LO.</summary>
        ForcePrivateCreatorToLO = 8,
        /// <summary>UseDictionaryForExplicitUN and ForcePrivateCreatorToLO.</summary>
        Default = UseDictionaryForExplicitUN | ForcePrivateCreatorToLO,
    }

    /// <summary>How DicomFileFormat.Save writes a file; the stand-in has only the default.</summary>
    [Flags]
    public enum DicomWriteOptions
    {
        /// <summary>No option.</summary>
        None = 0,
        /// <summary>Explicit VR Little Endian, sequences and items of undefined length.</summary>
        Default = None,
    }
}
