/*
 * Adds errors to Web API model state under the empty key, so each one counts as a model-level
 * error rather than one bound to a property.
 */
using System.Collections.Generic;
using System.Web.Http.ModelBinding;
using Dravafen.Common.Domain;

namespace Dravafen.Web.Http
{
    public static class ModelStateExtensions
    {
        public static void AddModelErrors(this ModelStateDictionary state, IEnumerable<EntityError> errors)
        {
            foreach (var error in errors)
            {
                state.AddModelError("", error.Message);
            }
        }

        public static void AddModelErrors(this ModelStateDictionary state, IEnumerable<string> errors)
        {
            foreach (var error in errors)
            {
                state.AddModelError("", error);
            }
        }
    }
}
