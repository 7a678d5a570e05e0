using System.Collections.Generic;

namespace PVA.Project.ViewModels
{
    /// <summary>
    /// The fields of a wizard page that hold invalid input, by the page's field numbers. A page
    /// builds a new one on each check, so bindings to its WizardError see the change.
    /// </summary>
    public class ProjectWizardError
    {
        private readonly HashSet<int> _invalidFields = new HashSet<int>();

        public bool IsValid(int field)
        {
            return !_invalidFields.Contains(field);
        }

        public bool HasErrors
        {
            get { return _invalidFields.Count > 0; }
        }

        public void SetInvalid(int field)
        {
            _invalidFields.Add(field);
        }
    }
}
