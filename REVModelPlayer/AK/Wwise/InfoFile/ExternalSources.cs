/*
 * Holds the list of Source entries for an XML info file, each one a qualified Source element.
 * XmlSerializer fills the public backing field directly. Callers use the SourceCollection
 * property, which creates the collection on first use, and every other member forwards to it. So
 * enumeration, Count and Clear still work when the file had no Source elements.
 */
namespace AK.Wwise.InfoFile
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Xml.Serialization;
	using System.Runtime.InteropServices; 
	using System.Xml.Schema; 

    [System.Xml.Serialization.XmlTypeAttribute(TypeName="ExternalSources")]
    [System.SerializableAttribute()]
    public class ExternalSources {
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName="Source", Type=typeof(Source), Form=System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable=false)]
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public SourceCollection __SourceCollection;
        
        /// <summary>
        /// DispId -4 marks this as the COM enumerator, and the public GetEnumerator method also
        /// lets foreach iterate this object directly.
        /// </summary>
        [DispId(-4)]
        public System.Collections.IEnumerator GetEnumerator() {
            return this.SourceCollection.GetEnumerator();
        }
        
        public Source Add(Source obj) {
            return this.SourceCollection.Add(obj);
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public Source this[int index] {
            get {
                return this.SourceCollection[index];
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int Count {
            get {
                return this.SourceCollection.Count;
            }
        }
        
        public void Clear() {
            this.SourceCollection.Clear();
        }
        
        /// <summary>
        /// Reads the entry at the index first, then removes it by reference and hands that same
        /// object back.
        /// </summary>
        public Source Remove(int index) {
            Source obj = this.SourceCollection[index];
            this.SourceCollection.Remove(obj);
            return obj;
        }

        public void Remove(Object obj) {
            this.SourceCollection.Remove(obj);
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public SourceCollection SourceCollection {
            get {
                // Builds an empty collection the first time it is needed, so a file with no Source
                // elements never leaves the forwarding members facing null.
                if ((this.__SourceCollection == null)) {
                    this.__SourceCollection = new SourceCollection();
                }
                return this.__SourceCollection;
            }
            set {
                this.__SourceCollection = value;
            }
        }
    }
}
