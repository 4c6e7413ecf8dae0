using System;
using System.Collections.Generic;
using eDocument.Controls;
using eDocument.Core.Model;
using eDocument.Core.Web;
using eDocument.DOM;
using Newtonsoft.Json.Linq;

namespace eDocument.Core.Service
{
    /// <summary>
    /// The work the viewer asks of a form while the user fills it in: validating a field, adding and removing items
    /// of repeating containers, prefilling, suggesting. A field is named by its name and the item it lies in
    /// (containerId, "{container key}/{item id}"; null at the top). An unknown field or item is an ArgumentException.
    /// </summary>
    public static class ModelService
    {
        /// <summary>The rules the value of a field, or the item count of a repeating container, breaks.</summary>
        public static IList<ValidationError> Validate(eDoc form, CoreModel model, string name, string containerId)
        {
            Control control = Find<Control>(form, model, name, containerId);
            string key = FieldSearcher.GetKey(containerId, name);
            if (control is RepeatingContainer repeat) return repeat.Validate(model.GetItems(key).Count);
            if (control is Field field) return field.Validate(model.GetValue(key));
            throw new ArgumentException($"'{name}' holds no value.");
        }

        /// <summary>
        /// Adds an item to a repeating container, its fields set to their prefill or default value; the broken rule
        /// instead when the container is full.
        /// </summary>
        public static ValidationError AddItem<T>(eDoc form, CoreModel model, string name, string containerId, ApiUser user, out string itemId)
            where T : RepeatingContainer
        {
            T repeat = Find<T>(form, model, name, containerId);
            string key = FieldSearcher.GetKey(containerId, name);
            itemId = null;
            if (repeat.MaxItems.HasValue && model.GetItems(key).Count >= repeat.MaxItems.Value)
                return new ValidationError("maxItems", repeat.MaxItems.Value);

            itemId = model.AddItem(key);
            FieldSearcher.Walk(repeat.Children, key + "/" + itemId, model.GetItems, (control, itemContainerId) =>
            {
                if (!(control is Field field)) return;
                string value = PrefillValue(field, user) ?? field.DefaultValue;
                if (value != null) model.SetValue(FieldSearcher.GetKey(itemContainerId, field.Name), value);
            });
            return null;
        }

        /// <summary>Removes an item of a repeating container; the broken rule instead when it holds no more than its minimum.</summary>
        public static ValidationError RemoveItem<T>(eDoc form, CoreModel model, string name, string itemId, string containerId)
            where T : RepeatingContainer
        {
            T repeat = Find<T>(form, model, name, containerId);
            string key = FieldSearcher.GetKey(containerId, name);
            IList<string> items = model.GetItems(key);
            if (!items.Contains(itemId)) throw new ArgumentException($"'{name}' has no item '{itemId}'.");
            if (items.Count <= repeat.MinItems) return new ValidationError("minItems", repeat.MinItems);
            model.RemoveItem(key, itemId);
            return null;
        }

        /// <summary>Sets a field to the value its "prefill" names; false when there is none.</summary>
        public static bool Prefill(eDoc form, CoreModel model, string name, string containerId, ApiUser user)
        {
            Field field = Find<Field>(form, model, name, containerId);
            string value = PrefillValue(field, user);
            if (value == null) return false;
            model.SetValue(FieldSearcher.GetKey(containerId, name), value);
            return true;
        }

        /// <summary>
        /// The value a field's "prefill" names: "user.id", "user.displayName" or "user.email" of the signed-in user,
        /// or "today" (yyyy-MM-dd); null for none, or no user.
        /// </summary>
        public static string PrefillValue(Field field, ApiUser user)
        {
            switch (field.Prefill)
            {
                case "user.id":
                    return user?.Id;
                case "user.displayName":
                    return user?.DisplayName;
                case "user.email":
                    return user?.EMail;
                case "today":
                    return DateTime.Today.ToString("yyyy-MM-dd");
                default:
                    return null;
            }
        }

        /// <summary>The suggestions of an autocomplete field for the typed text, [{ "value", "caption" }], captions as text() gives them.</summary>
        public static JArray Autocomplete(eDoc form, string name, string typed, Func<string, string> text)
        {
            if (!(form.FindControl(name) is Autocomplete autocomplete))
                throw new ArgumentException($"The form has no autocomplete field '{name}'.");
            return new JArray(autocomplete.Suggest(typed, text));
        }

        private static T Find<T>(eDoc form, CoreModel model, string name, string containerId) where T : Control
        {
            if (!(form.FindControl(name) is T control))
                throw new ArgumentException($"The form has no {typeof(T).Name} '{name}'.");
            if (!FieldSearcher.IsInContainer(control, containerId, model))
                throw new ArgumentException($"'{name}' does not lie in '{containerId}'.");
            return control;
        }
    }
}
