/*
 * Form input for a password change; validation requires both fields, and the Password data type
 * marks them for password rendering.
 */
using System.ComponentModel.DataAnnotations;
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.ViewModels.Account
{
    public class ChangePasswordViewModel : IModel
    {
        [Required]
        [DataType(DataType.Password)]
        public string OldPassword { get; set; }

        [Required]
        [DataType(DataType.Password)]
        public string NewPassword { get; set; }
    }
}
