// Stand-in for the host program's API (Autodesk.Revit.DB): the groups and definitions of a shared parameter
// file, held in memory (no file format), and a project's parameter bindings. Binding a definition gives the
// parameter to the elements of the bound categories that are there when it is bound (instances for an
// instance binding, types for a type binding).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class DefinitionGroups : IEnumerable<DefinitionGroup>
    {
        readonly List<DefinitionGroup> _items = new List<DefinitionGroup>();
        public DefinitionGroup this[string groupName] => _items.FirstOrDefault(g => g.Name == groupName);
        public DefinitionGroup Create(string name)
        {
            if (this[name] != null) throw new Exceptions.ArgumentException("The group " + name + " already exists.");
            var group = new DefinitionGroup { Name = name };
            _items.Add(group);
            return group;
        }
        /// <summary>Stand-in only: puts a group into the file (tests build files with it).</summary>
        public void Add(DefinitionGroup group) => _items.Add(group);
        public IEnumerator<DefinitionGroup> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class Definitions : IEnumerable<Definition>
    {
        readonly List<Definition> _items = new List<Definition>();
        public Definition this[string name] => _items.FirstOrDefault(d => d.Name == name);
        public Definition Create(ExternalDefinitionCreationOptions options)
        {
            if (this[options.Name] != null) throw new Exceptions.ArgumentException("The definition " + options.Name + " already exists.");
            var definition = new ExternalDefinition(options.Name, options.GUID == Guid.Empty ? Guid.NewGuid() : options.GUID, options.Type) { Visible = options.Visible };
            _items.Add(definition);
            return definition;
        }
        /// <summary>Stand-in only: puts a definition into the group (tests build files with it).</summary>
        public void Add(Definition definition) => _items.Add(definition);
        public IEnumerator<Definition> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class ExternalDefinitionCreationOptions
    {
        public ExternalDefinitionCreationOptions(string name, ParameterType type) { Name = name; Type = type; }
        public string Name { get; set; }
        public ParameterType Type { get; set; }
        public Guid GUID { get; set; }
        public bool Visible { get; set; } = true;
    }

    public partial class ExternalDefinition
    {
        public bool Visible { get; internal set; } = true;
    }

    public abstract partial class Binding
    {
        protected Binding(CategorySet categories) { Categories = categories ?? new CategorySet(); }
        public CategorySet Categories { get; set; }
    }

    public partial class InstanceBinding : Binding
    {
        public InstanceBinding() : base(null) { }
        public InstanceBinding(CategorySet categories) : base(categories) { }
    }

    public partial class TypeBinding : Binding
    {
        public TypeBinding() : base(null) { }
        public TypeBinding(CategorySet categories) : base(categories) { }
    }

    public partial class BindingMap
    {
        readonly Document _doc;
        readonly Dictionary<Definition, Binding> _bindings = new Dictionary<Definition, Binding>();
        internal BindingMap(Document doc) { _doc = doc; }

        public bool Insert(Definition key, Binding item, BuiltInParameterGroup parameterGroup)
        {
            if (!_doc.IsModifiable) throw new Exceptions.ModificationOutsideTransactionException();
            if (_bindings.ContainsKey(key)) return false;
            _bindings[key] = item;
            if (parameterGroup != BuiltInParameterGroup.INVALID) key.ParameterGroup = parameterGroup;
            var instances = item is InstanceBinding;
            // Only elements present at this moment get the parameter. Elements of these categories
            // added later get none in this stub, while Revit gives a bound parameter to every
            // element of its categories, including new ones.
            foreach (var element in _doc.AllElements.Where(e => e.Category != null && item.Categories.Contains(e.Category) && (e is ElementType) != instances).ToList())
                if (element.Parameters.Cast<Parameter>().All(p => p.Definition != key)) element.AddParameter(new Parameter(key, null));
            return true;
        }

        public bool Insert(Definition key, Binding item) => Insert(key, item, BuiltInParameterGroup.INVALID);
    }

    public partial class Document
    {
        BindingMap _parameterBindings;
        public BindingMap ParameterBindings => _parameterBindings ?? (_parameterBindings = new BindingMap(this));
    }
}
