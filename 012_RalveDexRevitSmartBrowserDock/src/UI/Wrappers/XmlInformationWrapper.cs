/*
 * Wraps an XmlInformation record with version, author, date and description fields, each read and
 * written through GetValue and SetValue. Validate reports one ValidationResult for each required
 * field that is null, empty or whitespace: CompanyName, PersonCreated, ShortDescription and
 * ModificationDescription.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using RalveDex.Revit.SmartBrowserDock.UI.Base;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;

namespace RalveDex.Revit.SmartBrowserDock.UI.Wrappers
{
    public class XmlInformationWrapper: ModelWrapper<XmlInformation>
    {
        public XmlInformationWrapper(XmlInformation model): base(model)
        {
        }

        public Guid ID => Model.ID;

        public string Version
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string CompanyName
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string PersonCreated
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }
        public string PersonModified
        {
            get { return GetValue<string>(); } 
            set { SetValue(value); }
        }

        public string DateCreated
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }
        public string DateModified
        {
            get { return GetValue<string>(); } 
            set { SetValue(value); }
        }

        public string ModificationDescription
        {
            get { return GetValue<string>();}
            set { SetValue(value);}
        }

        public string ShortDescription
        {
            get { return GetValue<string>();}
            set { SetValue(value);}
        }

        /// <summary>
        /// Version, PersonModified and the two dates are not checked here, so they may stay blank.
        /// </summary>
        public override IEnumerable<ValidationResult>
            Validate(ValidationContext validationContext)
        {
            // One localized message is fetched by key and reused for every required field; each
            // result names the failing property so the message can be attached to it.
            var dateIsRequiredError = Ac.Mui.Localization.GetString("message001");

            // Checks run in this fixed order and, because of yield, only when the results are
            // enumerated. Example: with CompanyName filled and the other three blank, three
            // results come back, for PersonCreated, ShortDescription and ModificationDescription.
            if (string.IsNullOrWhiteSpace(CompanyName))
            {
                yield return new ValidationResult(dateIsRequiredError,
                    new[] { nameof(CompanyName) });
            }
            
            if (string.IsNullOrWhiteSpace(PersonCreated))
            {

                yield return new ValidationResult(dateIsRequiredError,
                    new[] { nameof(PersonCreated) });
            }

            if (string.IsNullOrWhiteSpace(ShortDescription))
            {

                yield return new ValidationResult(dateIsRequiredError,
                    new[] { nameof(ShortDescription) });
            }
            

            if (string.IsNullOrWhiteSpace(ModificationDescription))
            {

                yield return new ValidationResult(dateIsRequiredError,
                    new[] { nameof(ModificationDescription) });
            }
        }
    }
}
