/*
 * Lets actions be selected by which submit button was posted. An action qualifies when any listed
 * name has a non-empty form value. Names are matched either exactly or, with StartsWith, as a
 * case-insensitive prefix of a form key.
 */
using System;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
namespace Dravafen.Web.Mvc.Controllers
{
    public class FormValueRequiredAttribute : ActionMethodSelectorAttribute
    {
        private readonly string[] _submitButtonNames;

        private readonly FormValueRequirement _requirement;

        public FormValueRequiredAttribute(params string[] submitButtonNames)
            : this(FormValueRequirement.Equal, submitButtonNames)
        {
        }

        public FormValueRequiredAttribute(FormValueRequirement requirement, params string[] submitButtonNames)
        {
            _submitButtonNames = submitButtonNames;
            _requirement = requirement;
        }

        public override bool IsValidForRequest(ControllerContext controllerContext, MethodInfo methodInfo)
        {
            foreach (string submitButtonName in _submitButtonNames)
            {
                // An exception while reading one name is swallowed, and the loop moves on to the
                // next name.
                try
                {
                    string value = "";

                    switch (_requirement)
                    {
                        case FormValueRequirement.Equal:
                            value = controllerContext.HttpContext.Request.Form[submitButtonName];
                            break;
                        // Only the first key with the prefix is read. For example, prefix save
                        // with keys save-3 and save-7 reads save-3's value, even if that value is
                        // empty and save-7's is not.
                        case FormValueRequirement.StartsWith:
                            foreach (var formKey in controllerContext.HttpContext.Request.Form.AllKeys)
                            {
                                if (formKey.StartsWith(submitButtonName, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    value = controllerContext.HttpContext.Request.Form[formKey];
                                    break;
                                }
                            }
                            break;
                    }
                    if (!String.IsNullOrEmpty(value))
                    {
                        return true;
                    }
                }
                catch (Exception)
                {

                }
            }
            return false;
        }
    }
}
