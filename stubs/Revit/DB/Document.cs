// Stand-in for the host program's API (Autodesk.Revit.DB): an in-memory project holding elements,
// with transactions that keep or undo the elements created inside them. No file format.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        readonly Dictionary<int, Element> _elements = new Dictionary<int, Element>();
        int _nextId = 1000;
        internal Transaction OpenTransaction;

        public Document() { Create = new Creation.Document(this); }

        public string Title { get; set; } = "Project1";
        public string PathName { get; set; } = "";
        public bool IsFamilyDocument { get; set; }
        public Creation.Document Create { get; }
        public bool IsModifiable => OpenTransaction != null;

        /// <summary>Puts an element into the project, as the host does when a model is opened or edited.</summary>
        public T Add<T>(T element) where T : Element
        {
            element.Id = new ElementId(_nextId++);
            element.Document = this;
            if (string.IsNullOrEmpty(element.UniqueId)) element.UniqueId = Guid.NewGuid().ToString() + "-" + element.Id.IntegerValue.ToString("x8");
            _elements[element.Id.IntegerValue] = element;
            OpenTransaction?.Created.Add(element.Id.IntegerValue);
            return element;
        }

        internal T AddInTransaction<T>(T element) where T : Element
        {
            if (!IsModifiable) throw new Exceptions.ModificationOutsideTransactionException();
            return Add(element);
        }

        internal IEnumerable<Element> AllElements => _elements.Values;

        public Element GetElement(ElementId id) =>
            id != null && _elements.TryGetValue(id.IntegerValue, out var e) ? e : null;

        public Element GetElement(string uniqueId) => _elements.Values.FirstOrDefault(e => e.UniqueId == uniqueId);

        public ICollection<ElementId> Delete(ElementId id)
        {
            if (!IsModifiable) throw new Exceptions.ModificationOutsideTransactionException();
            var removed = new List<ElementId>();
            // Only the element itself is removed, and a rollback does not bring it back. Revit
            // also deletes dependent elements, returns their ids and restores everything on
            // rollback.
            if (_elements.Remove(id.IntegerValue)) removed.Add(id);
            return removed;
        }

        internal void Remove(int id) => _elements.Remove(id);
    }

    public enum TransactionStatus { Uninitialized, Started, RolledBack, Committed, Pending, Error, Proceed }

    public partial class Transaction : IDisposable
    {
        readonly Document _doc;
        internal readonly List<int> Created = new List<int>();
        TransactionStatus _status = TransactionStatus.Uninitialized;

        public Transaction(Document doc) : this(doc, "") { }
        public Transaction(Document doc, string name) { _doc = doc; Name = name; }

        public string Name { get; set; }

        public TransactionStatus Start()
        {
            if (_doc.OpenTransaction != null) throw new Exceptions.InvalidOperationException("A transaction is already open.");
            _doc.OpenTransaction = this;
            return _status = TransactionStatus.Started;
        }

        public TransactionStatus Start(string name) { Name = name; return Start(); }

        /// <summary>
        /// Commit closes the document's transaction even if this one was never started. Revit
        /// throws when asked to commit a transaction that has not started.
        /// </summary>
        public TransactionStatus Commit()
        {
            _doc.OpenTransaction = null;
            return _status = TransactionStatus.Committed;
        }

        /// <summary>
        /// Only elements added during the transaction are removed, so edits and deletions made
        /// inside it remain. Revit undoes every change of a rolled-back transaction.
        /// </summary>
        public TransactionStatus RollBack()
        {
            foreach (var id in Created) _doc.Remove(id);
            Created.Clear();
            _doc.OpenTransaction = null;
            return _status = TransactionStatus.RolledBack;
        }

        public TransactionStatus GetStatus() => _status;
        public bool HasStarted() => _status == TransactionStatus.Started;

        public void Dispose()
        {
            if (_status == TransactionStatus.Started) RollBack();
        }
    }

    public partial class FilteredElementCollector : IEnumerable<Element>
    {
        IEnumerable<Element> _items;

        /// <summary>
        /// Iterating or extracting works here with no filter applied. Revit throws
        /// InvalidOperationException until at least one filter has been applied.
        /// </summary>
        public FilteredElementCollector(Document doc) { _items = doc.AllElements.ToList(); }

        public FilteredElementCollector OfClass(Type type) { _items = _items.Where(type.IsInstanceOfType).ToList(); return this; }
        public FilteredElementCollector OfCategory(BuiltInCategory category)
        {
            _items = _items.Where(e => e.Category?.Id.IntegerValue == (int)category).ToList();
            return this;
        }
        public FilteredElementCollector WhereElementIsElementType() { _items = _items.Where(e => e is ElementType).ToList(); return this; }
        public FilteredElementCollector WhereElementIsNotElementType() { _items = _items.Where(e => !(e is ElementType)).ToList(); return this; }
        public IList<Element> ToElements() => _items.ToList();
        public ICollection<ElementId> ToElementIds() => _items.Select(e => e.Id).ToList();
        public Element FirstElement() => _items.FirstOrDefault();
        public int GetElementCount() => _items.Count();
        public IEnumerator<Element> GetEnumerator() => _items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public partial class Document
    {
        readonly DB.Document _doc;
        internal Document(DB.Document doc) { _doc = doc; }

        public ReferencePlane NewReferencePlane(XYZ bubbleEnd, XYZ freeEnd, XYZ cutVec, View pView)
        {
            if (bubbleEnd.IsAlmostEqualTo(freeEnd)) throw new Exceptions.ArgumentException("The bubble end and the free end are the same point.");
            return _doc.AddInTransaction(new ReferencePlane { BubbleEnd = bubbleEnd, FreeEnd = freeEnd, CutVector = cutVec });
        }
    }
}

namespace Autodesk.Revit.Exceptions
{
    public partial class ApplicationException : System.Exception
    {
        public ApplicationException() { }
        public ApplicationException(string message) : base(message) { }
    }

    public partial class ArgumentException : System.ArgumentException
    {
        public ArgumentException() { }
        public ArgumentException(string message) : base(message) { }
    }

    public partial class ArgumentsInconsistentException : ArgumentException
    {
        public ArgumentsInconsistentException(string message) : base(message) { }
    }

    public partial class InvalidOperationException : System.InvalidOperationException
    {
        public InvalidOperationException(string message) : base(message) { }
    }

    public partial class ModificationOutsideTransactionException : InvalidOperationException
    {
        public ModificationOutsideTransactionException() : base("Attempt to modify the model outside of transaction.") { }
    }
}
