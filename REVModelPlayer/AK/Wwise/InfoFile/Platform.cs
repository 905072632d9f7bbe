/*
 * Lists the platform names allowed in the XML. Each member maps to its exact XML text through
 * XmlEnum, so XmlSerializer rejects text not listed here, and matching is case-sensitive.
 */
namespace AK.Wwise.InfoFile
{
    using System;
    using System.Xml.Serialization;
    
    [System.SerializableAttribute()]
    public enum Platform {
        [System.Xml.Serialization.XmlEnumAttribute(Name="PS3")]
        PS3,
        [System.Xml.Serialization.XmlEnumAttribute(Name="Wii")]
        Wii,
        [System.Xml.Serialization.XmlEnumAttribute(Name="Windows")]
        Windows,
        [System.Xml.Serialization.XmlEnumAttribute(Name="XBox360")]
        XBox360,
        [System.Xml.Serialization.XmlEnumAttribute(Name="Mac")]
        Mac,
        [System.Xml.Serialization.XmlEnumAttribute(Name="VitaSW")]
        VitaSW,
        [System.Xml.Serialization.XmlEnumAttribute(Name="VitaHW")]
        VitaHW,
        [System.Xml.Serialization.XmlEnumAttribute(Name="PS4")]
        PS4,
        [System.Xml.Serialization.XmlEnumAttribute(Name="iOS")]
        iOS,
        /// <summary>
        /// Identifiers cannot start with a digit, so the member carries an underscore while the XML
        /// text stays 3DS.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute(Name="3DS")]
        _3DS,
        [System.Xml.Serialization.XmlEnumAttribute(Name="WiiUHW")]
        WiiUHW,
        [System.Xml.Serialization.XmlEnumAttribute(Name="WiiUSW")]
        WiiUSW,
        [System.Xml.Serialization.XmlEnumAttribute(Name="Android")]
        Android,
        /// <summary>
        /// Numeric values follow declaration order, 0 for PS3 through 13 for XboxOne; the XML
        /// stores only names.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute(Name="XboxOne")]
        XboxOne,
    }
}
