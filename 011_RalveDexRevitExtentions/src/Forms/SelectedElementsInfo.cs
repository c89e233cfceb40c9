/*
 * Holds one Revit element's placement data: its id, insertion point and host, plus optional facing
 * and hand orientation vectors and a rotation value. It only stores values and queries nothing
 * from Revit. Every field has a public getter and setter, so any caller can change an instance
 * after construction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Electrical;
using RalveDex.ElementUtils;

namespace RalveDex.Revit.Extentions.Forms
{
    public class SelectedElementsInfo
    {
        private ElementId _id;
        private XYZ _insertionPoint;
        private Element _host;
        private XYZ _facingOrientation;
        private XYZ _handOrientation;
        private double _rotation;

        public XYZ HandOrientation
        {
            get { return _handOrientation; }
            set { _handOrientation = value; }
        }

        public XYZ FacingOrientation
        {
            get { return _facingOrientation; }
            set { _facingOrientation = value; }
        }

        public double Rotation
        {
            get { return _rotation; }
            set { _rotation = value; }
        }

        public Element Host
        {
            get { return _host; }
            set { _host = value; }
        }


        /// <summary>
        /// This constructor leaves FacingOrientation and HandOrientation null and Rotation at 0, so
        /// those values describe no real orientation for objects built this way.
        /// </summary>
        public SelectedElementsInfo(ElementId id, XYZ insertionPoint, Element host)
        {
            _id = id;
            _insertionPoint = insertionPoint;
            _host = host;
        }
        /// <summary>
        /// Stores all six arguments as given, with no null or range checks.
        /// </summary>
        public SelectedElementsInfo(ElementId id, XYZ insertionPoint, Element host, XYZ facing, double rotation, XYZ handOrientation)
        {
            this._id = id;
            this._insertionPoint = insertionPoint;
            this._host = host;
            this._facingOrientation = facing;
            this._rotation = rotation;
            this._handOrientation = handOrientation;
        }

        public XYZ InsertionPoint
        {
            get { return _insertionPoint; }
            set { _insertionPoint = value; }
        }

        public ElementId Id
        {
            get { return _id; }
            set { _id = value; }
        }
    }
}
