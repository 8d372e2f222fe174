/*
 * Carries the name, email and message of a contact form.
 */
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.ViewModels.Home
{
    public class ContactUsModel : IModel
    {
        public string Name { get; set; }

        public string Email { get; set; }

        public string Message { get; set; }
    }
}
