/*
 * Describes one fully included file, adding an optional UsingReferenceLanguageAsStandIn attribute
 * to the inherited file descriptor.
 */
namespace AK.Wwise.InfoFile
{
	using System;
	using System.ComponentModel;
	using System.Xml.Serialization;
	using System.Xml.Schema; 

    [System.Xml.Serialization.XmlTypeAttribute(TypeName="IncludedFullFilesFile")]
    [System.SerializableAttribute()]
    public class IncludedFullFilesFile : FileDescriptorType {

        /// <summary>
        /// XmlSerializer pairs this with the field of the same name minus Specified: it writes the
        /// attribute only when this is true and sets it when reading the attribute.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public bool __UsingReferenceLanguageAsStandInSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute(DataType="boolean", AttributeName="UsingReferenceLanguageAsStandIn", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public bool __UsingReferenceLanguageAsStandIn;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UsingReferenceLanguageAsStandIn {
            get {
                return this.__UsingReferenceLanguageAsStandIn;
            }
            set {
                // Setting even false marks it specified, so the attribute is written.
                this.__UsingReferenceLanguageAsStandIn = value;
                this.__UsingReferenceLanguageAsStandInSpecified = true;
            }
        }
    }
}
