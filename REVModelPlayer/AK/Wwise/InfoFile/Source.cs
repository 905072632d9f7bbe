/*
 * Serializes as XML type Source, adding no members to NameID.
 */
namespace AK.Wwise.InfoFile
{
	using System;
	using System.Xml.Serialization;
	using System.Xml.Schema; 

    [System.Xml.Serialization.XmlTypeAttribute(TypeName="Source")]
    [System.SerializableAttribute()]
    public class Source : NameID {
    }
}
