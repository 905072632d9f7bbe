/*
 * Describes one prefetched file with two optional attributes, PrefetchMilliseconds and
 * UsingReferenceLanguageAsStandIn. Each pairs a serialized field with a Specified flag that
 * decides whether the attribute is emitted.
 */
namespace AK.Wwise.InfoFile
{
	using System;
	using System.ComponentModel;
	using System.Xml.Serialization;
	using System.Xml.Schema; 

    [System.Xml.Serialization.XmlTypeAttribute(TypeName="IncludedPrefetchFilesFile")]
    [System.SerializableAttribute()]
    public class IncludedPrefetchFilesFile : FileDescriptorType {

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public bool __PrefetchMillisecondsSpecified;

        /// <summary>
        /// Mapped to xsd unsignedInt, so values run from 0 to 4294967295; a missing attribute reads
        /// back as 0 with its flag left false.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="unsignedInt", AttributeName="PrefetchMilliseconds", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public uint __PrefetchMilliseconds;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public bool __UsingReferenceLanguageAsStandInSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute(DataType="boolean", AttributeName="UsingReferenceLanguageAsStandIn", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public bool __UsingReferenceLanguageAsStandIn;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public uint PrefetchMilliseconds {
            get {
                return this.__PrefetchMilliseconds;
            }
            set {
                // Setting through the property marks the value specified, so 0 is still written
                // out as PrefetchMilliseconds="0".
                this.__PrefetchMilliseconds = value;
                this.__PrefetchMillisecondsSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UsingReferenceLanguageAsStandIn {
            get {
                return this.__UsingReferenceLanguageAsStandIn;
            }
            set {
                // Same pattern: the setter raises the flag, but writing the field directly does
                // not.
                this.__UsingReferenceLanguageAsStandIn = value;
                this.__UsingReferenceLanguageAsStandInSpecified = true;
            }
        }
    }
}
