/*
 * Declares the SoortHuishouden and Opleiding enums.
 */
using System.Xml.Serialization;

namespace AssetsDataSupplier.Model
{
    public enum SoortHuishouden
    {
        /// <summary>
        /// Starting at 1 gives values 1 to 4, so a default 0 matches no member.
        /// </summary>
        EenpersoonsHuishouden = 1,
        MeerpersoonsHuishouden, 
        EenpersoonsOuderenHuishouden,
        MeerpersoonsOuderenHuishouden
    }

    public enum Opleiding
    {
        Laag,
        Midden,
        Hoog
    }
}
