/*
 * Describes an account under a parent Guid, with its email and invitation status.
 */
using System;
using System.ComponentModel.DataAnnotations;


namespace Eltador.UserAccount.Dto.UserManagement
{
    public class ManagedAccount
    {
        [Required]
        public Guid Guid { get; set; }

        /// <summary>
        /// Nullable, and the only property here not marked Required.
        /// </summary>
        public Guid? UserGuid { get; set; }

        [Required]
        public Guid ParentGuid { get; set; }

        [Required]
        public string Email { get; set; }

        [Required]
        public UserInvitationStatus InvitationStatus { get; set; }
    }
}
