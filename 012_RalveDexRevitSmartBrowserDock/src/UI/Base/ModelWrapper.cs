/*
 * Wraps a model object and reads and writes its properties by reflection. For each changed
 * property it records the value from before the first change, so changes can be detected, accepted
 * or rolled back. Every effective set raises PropertyChanged, updates this tracking and reruns
 * DataAnnotations validation, which publishes its errors through the base error dictionary.
 * Wrapper properties must share their names with model properties, because the caller's member
 * name is used for the lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.ComponentModel.DataAnnotations;
using System.Collections;

namespace RalveDex.Revit.SmartBrowserDock.UI.Base
{
    public abstract class ModelWrapper<ModelT> : DataErrorBase, IValidatableObject where ModelT : class
    {
        #region "Fields"
        private Type _modelType;
        /// <summary>
        /// Maps a property name to its value before the first unsaved change. An empty map means no
        /// changes.
        /// </summary>
        private IDictionary<string, object> _originalValues;
        #endregion


        #region "Constructors"
        public ModelWrapper(ModelT model)
        {
            // The model is required because every GetValue and SetValue call reflects on Model.
            if (model == null) throw new ArgumentNullException(nameof(model));
            Model = model;
            Initiliaze();
        }

        private void Initiliaze()
        {
            _modelType = typeof(ModelT);
            _originalValues = new Dictionary<string, object>();
        }
        #endregion

        #region "Properties"
        public ModelT Model { get; private set; }

        public bool HasChanges { get { return _originalValues.Count > 0; } }
        #endregion

        #region "Methods"
        public void AcceptChanges()
        {
            _originalValues.Clear();
        }

        public void RejectChanges()
        {
            foreach (var originalValue in _originalValues.ToList())
            {
                // The pairs are copied to a list because restoring a value makes UpdateChanges
                // remove that same entry during the loop. AcceptChanges then clears anything that
                // is left.
                SetValue(originalValue.Value, originalValue.Key);
            }
            AcceptChanges();
        }

        public virtual IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // By default this yields no results. Subclasses override it for cross-property rules,
            // which the validator runs only after all property attributes pass.
            yield break;
        }

        protected void SetValue<T>(T value, [CallerMemberName] string propertyName = "")
        {
            var propertyInfo = _modelType.GetProperty(propertyName);

            var currentvalue = (T)propertyInfo.GetValue(Model);
            // Equal values are skipped so that no PropertyChanged event, change tracking or
            // revalidation happens.
            if (!Equals(currentvalue, value))
            {
                propertyInfo.SetValue(Model, value);
                OnPropertyChanged(propertyName);

                UpdateChanges(propertyName, currentvalue, value);
                Validate();
            }
        }

        protected T GetValue<T>([CallerMemberName] string propertyName = "")
        {
            var propertyInfo = _modelType.GetProperty(propertyName);
            return (T)propertyInfo.GetValue(Model);
        }

        private void UpdateChanges<T>(string propertyName, T currentValue, T newValue)
        {
            // Example: model Name is "A". Setting "B" stores "A". Setting "C" keeps "A". Setting
            // "A" again removes the entry, so HasChanges becomes false.
            if (_originalValues.ContainsKey(propertyName))
            {
                if (Equals(_originalValues[propertyName], newValue))
                {
                    _originalValues.Remove(propertyName);
                }
            }
            else
            {
                _originalValues.Add(propertyName, currentValue);
            }
        }

        protected bool GetIsChanged(string propertyName)
        {
            return _originalValues.ContainsKey(propertyName);
        }

        protected void Validate()
        {
            ClearErrors();
            IList<ValidationResult> validationResults = new List<ValidationResult>();
            var context = new ValidationContext(this);
            // With validateAllProperties true, every validation attribute on this wrapper's
            // properties is checked, not only Required.
            System.ComponentModel.DataAnnotations.Validator.TryValidateObject(this, context, validationResults, true);

            if (validationResults.Count > 0)
            {
                // Each distinct member name gets its own distinct messages. Results that name no
                // members add nothing. Because ClearErrors ran above, Add cannot hit an existing
                // key.
                foreach (var name in validationResults.SelectMany(e => e.MemberNames.Select(n => n)).Distinct().ToList())
                {
                    _errors.Add(name, validationResults.Where(e => e.MemberNames.Contains(name)).Select(e => e.ErrorMessage).Distinct().ToList());
                    OnErrorsChanged(name);
                }
            }
        }
        #endregion


    }
}
