/*
 * Wraps the File elements listed under IncludedFullFiles, each read into an IncludedFullFilesFile.
 * The serializer reads and writes the public field, while code goes through the FileCollection
 * property. That property creates an empty collection on demand, and every indexer, count, add,
 * remove and enumeration call forwards to it.
 */
namespace AK.Wwise.InfoFile
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Xml.Serialization;
	using System.Runtime.InteropServices; 
	using System.Xml.Schema; 

    [System.Xml.Serialization.XmlTypeAttribute(TypeName="IncludedFullFiles")]
    [System.SerializableAttribute()]
    public class IncludedFullFiles {
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName="File", Type=typeof(IncludedFullFilesFile), Form=System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable=false)]
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public IncludedFullFilesFileCollection __FileCollection;
        
        /// <summary>
        /// DispId -4 exposes this as the COM enumerator; the public method also makes the wrapper
        /// usable in foreach without implementing IEnumerable.
        /// </summary>
        [DispId(-4)]
        public System.Collections.IEnumerator GetEnumerator() {
            return this.FileCollection.GetEnumerator();
        }
        
        public IncludedFullFilesFile Add(IncludedFullFilesFile obj) {
            return this.FileCollection.Add(obj);
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public IncludedFullFilesFile this[int index] {
            get {
                return this.FileCollection[index];
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int Count {
            get {
                return this.FileCollection.Count;
            }
        }
        
        public void Clear() {
            this.FileCollection.Clear();
        }
        
        /// <summary>
        /// Captures the entry by index before removing it by reference, so the caller gets back the
        /// removed object.
        /// </summary>
        public IncludedFullFilesFile Remove(int index) {
            IncludedFullFilesFile obj = this.FileCollection[index];
            this.FileCollection.Remove(obj);
            return obj;
        }

        public void Remove(Object obj) {
            this.FileCollection.Remove(obj);
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public IncludedFullFilesFileCollection FileCollection {
            get {
                // Lazy creation means a document with no File children still yields Count 0
                // instead of a null failure.
                if ((this.__FileCollection == null)) {
                    this.__FileCollection = new IncludedFullFilesFileCollection();
                }
                return this.__FileCollection;
            }
            set {
                this.__FileCollection = value;
            }
        }
    }
}
