/*
 * Loads one named type from a family file into a Revit document. Either pass the document, path
 * and type name to the three-argument constructor, which loads at once, or use the empty
 * constructor, set the three write-only properties, and then call LoadSymbol yourself.
 */
using RalveDex.Revit.SmartBrowser.XMLDataClases;
using Autodesk.Revit.DB;
namespace RalveDex.Revit.SmartBrowser.Search
{
    public class LoadFoundType
    {
        private string _path = string.Empty;
        private string _typeName = string.Empty;

        private Document _document = null;

        public string oPath
        {
            set
            {
                this._path = value;
            }
        }
        
        public string TypeName
        {
            set
            {
                this._typeName = value;
            }
        }
        
        public Document oDocument
        {
            set
            {
                this._document = value;
            }
        }
        public LoadFoundType(Document document, string path, string typeName)
        {
            this.oDocument = document;
            this.oPath = path;
            this.TypeName = typeName;
            LoadSymbol();
        }

        public LoadFoundType()
        {
        }
        #region Methods
        /// <summary>
        /// Does nothing when the path or the type name is empty. Otherwise it asks the document to
        /// load the type and throws with the path when LoadFamilySymbol returns false.
        /// </summary>
        public void LoadSymbol()
        {
            if (!string.IsNullOrEmpty(this._path) && !string.IsNullOrEmpty(this._typeName) && !(this._document.LoadFamilySymbol(
                        this._path, this._typeName)))
            {
                throw new System.Exception("Couldn't load " + this._path);
                }
        }
        #endregion
    }
}
