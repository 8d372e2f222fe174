/*
 * Sign-up form input in which all three fields are required, and the email must also pass an
 * address format check.
 */
using System.ComponentModel.DataAnnotations;
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.ViewModels.Account
{
    public class RegisterViewModel : IModel
    {
        [Required]
        public string UserName { get; set; }

        [Required]
        [EmailAddress]
        public string Email { get; set; }

        /// <summary>
        /// Marked as password data for rendering; no length or strength rule is set here.
        /// </summary>
        [Required]
        [DataType(DataType.Password)]
        public string Password { get; set; }
    }
}
