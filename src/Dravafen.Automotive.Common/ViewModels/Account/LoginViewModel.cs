/*
 * Sign-in form input; the user name and password are required, and the password is marked as
 * password data.
 */
using System.ComponentModel.DataAnnotations;
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.ViewModels.Account
{
    public class LoginViewModel : IModel
    {
        [Required]
        public string UserName { get; set; }

        [Required]
        [DataType(DataType.Password)]
        public string Password { get; set; }

        /// <summary>
        /// RememberMe and ReturnUrl carry no validation attributes, so a form may leave both out.
        /// </summary>
        public bool RememberMe { get; set; }

        public string ReturnUrl { get; set; }
    }
}
