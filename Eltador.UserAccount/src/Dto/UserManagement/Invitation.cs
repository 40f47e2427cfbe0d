/*
 * Pairs a parent Guid with a confirmation key; neither property is validated.
 */
using System;

namespace Eltador.UserAccount.Dto.UserManagement
{
    public class Invitation
    {
        public Guid ParentGuid { get; set; }
        public string ConfirmationKey { get; set; }
    }
}
