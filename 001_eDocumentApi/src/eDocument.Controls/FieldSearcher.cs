using System;
using System.Collections.Generic;
using System.Linq;
using eDocument.Core.Model;
using eDocument.DOM;

namespace eDocument.Controls
{
    /// <summary>Finds the fields of a form in a model, walking every item of the repeating containers.</summary>
    public static class FieldSearcher
    {
        /// <summary>The key of a control in the model: its name, after the id of the item it lies in.</summary>
        public static string GetKey(string containerId, string name)
        {
            return string.IsNullOrEmpty(containerId) ? name : containerId + "/" + name;
        }

        /// <summary>The fields of the type (or derived from it) that the predicate accepts; its third argument is the repeating container of the field, or null.</summary>
        public static IField[] GetFieldsOfType(eDoc form, CoreModel model, Type type, Func<IField, CoreModel, Control, bool> predicate)
        {
            return GetFields(form, model)
                .Where(f => type.IsInstanceOfType(f.Control) && predicate(f, model, f.Control.Repeat))
                .ToArray();
        }

        public static List<IField> GetFields(eDoc form, ICoreModel model)
        {
            var fields = new List<IField>();
            Walk(form.Pages, null, model.GetItems, (control, containerId) =>
            {
                if (control is Field field) fields.Add(new BoundField(field, containerId, model));
            });
            return fields;
        }

        /// <summary>The field of that name in the item containerId (null at the top), or null when there is none.</summary>
        public static IField FindField(eDoc form, ICoreModel model, string name, string containerId)
        {
            return form.FindControl(name) is Field field && IsInContainer(field, containerId, model)
                ? new BoundField(field, containerId, model)
                : null;
        }

        /// <summary>
        /// True when containerId names an item of the model that the control can lie in: an item of the control's
        /// repeating container, or no item when the control lies in none.
        /// </summary>
        public static bool IsInContainer(Control control, string containerId, ICoreModel model)
        {
            RepeatingContainer repeat = control.Repeat;
            if (repeat == null) return string.IsNullOrEmpty(containerId);
            if (string.IsNullOrEmpty(containerId)) return false;

            int slash = containerId.LastIndexOf('/');
            if (slash <= 0) return false;
            string repeatKey = containerId.Substring(0, slash);
            bool named = repeatKey == repeat.Name || repeatKey.EndsWith("/" + repeat.Name);
            return named && model.GetItems(repeatKey).Contains(containerId.Substring(slash + 1));
        }

        /// <summary>Calls visit for each control with the item it lies in, the fields of a repeating container once per item.</summary>
        public static void Walk(IEnumerable<Control> controls, string containerId, Func<string, IList<string>> itemsOf, Action<Control, string> visit)
        {
            foreach (Control control in controls)
            {
                visit(control, containerId);
                if (control is RepeatingContainer)
                {
                    string key = GetKey(containerId, control.Name);
                    foreach (string itemId in itemsOf(key))
                        Walk(control.Children, key + "/" + itemId, itemsOf, visit);
                }
                else
                {
                    Walk(control.Children, containerId, itemsOf, visit);
                }
            }
        }

        private sealed class BoundField : IField
        {
            private readonly ICoreModel _model;

            public BoundField(Field control, string containerId, ICoreModel model)
            {
                Control = control;
                FieldIdentificator = new FieldIdentificator(control.Name, containerId);
                _model = model;
            }

            public Field Control { get; }
            public FieldIdentificator FieldIdentificator { get; }
            public string Value => _model.GetValue(FieldIdentificator.Id);
        }
    }
}
