/*
 * Wraps the File elements listed under IncludedPrefetchFiles, each read into an
 * IncludedPrefetchFilesFile. XmlSerializer works on the public field. The FileCollection property
 * supplies an empty collection when that field is null. Enumeration, indexing, Count, Add, Clear
 * and both Remove overloads all pass straight through to that property, so none of them needs its
 * own null check.
 */
namespace AK.Wwise.InfoFile
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Xml.Serialization;
	using System.Runtime.InteropServices; 
	using System.Xml.Schema; 

    [System.Xml.Serialization.XmlTypeAttribute(TypeName="IncludedPrefetchFiles")]
    [System.SerializableAttribute()]
    public class IncludedPrefetchFiles {
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName="File", Type=typeof(IncludedPrefetchFilesFile), Form=System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable=false)]
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public IncludedPrefetchFilesFileCollection __FileCollection;
        
        /// <summary>
        /// DispId -4 is the COM new-enum id; having a public GetEnumerator also lets foreach walk
        /// the files.
        /// </summary>
        [DispId(-4)]
        public System.Collections.IEnumerator GetEnumerator() {
            return this.FileCollection.GetEnumerator();
        }
        
        public IncludedPrefetchFilesFile Add(IncludedPrefetchFilesFile obj) {
            return this.FileCollection.Add(obj);
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public IncludedPrefetchFilesFile this[int index] {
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
        /// Fetches by index, removes that same object from the collection, then returns it to the
        /// caller.
        /// </summary>
        public IncludedPrefetchFilesFile Remove(int index) {
            IncludedPrefetchFilesFile obj = this.FileCollection[index];
            this.FileCollection.Remove(obj);
            return obj;
        }

        public void Remove(Object obj) {
            this.FileCollection.Remove(obj);
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public IncludedPrefetchFilesFileCollection FileCollection {
            get {
                // Created on demand so a prefetch list with no File elements behaves as empty, not
                // null.
                if ((this.__FileCollection == null)) {
                    this.__FileCollection = new IncludedPrefetchFilesFileCollection();
                }
                return this.__FileCollection;
            }
            set {
                this.__FileCollection = value;
            }
        }
    }
}
