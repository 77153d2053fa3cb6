using System.Collections.Generic;
using Encore.DataContainers.People;

namespace Encore.DAL.Interface.ProductSupport
{
    /// <summary>
    /// The searches of users that product support makes; each finds the users whose field starts with the text,
    /// case-insensitive.
    /// </summary>
    public interface IProductSupportUserDataAccess
    {
        /// <summary>Finds users by username.</summary>
        IList<UserPersonProfile> SearchUsersByUserName(string searchValue);

        /// <summary>Finds users by their office's ship-to number.</summary>
        IList<UserPersonProfile> SearchUsersByShipToNumber(string searchValue);

        /// <summary>Finds users by their office's postal code.</summary>
        IList<UserPersonProfile> SearchUsersByPostalCode(string searchValue);

        /// <summary>Finds users by their office's name.</summary>
        IList<UserPersonProfile> SearchUsersByOffice(string searchValue);

        /// <summary>Finds users by last name.</summary>
        IList<UserPersonProfile> SearchUsersByLastName(string searchValue);

        /// <summary>Finds users by first name.</summary>
        IList<UserPersonProfile> SearchUsersByFirstName(string searchValue);

        /// <summary>Finds users by their company's name.</summary>
        IList<UserPersonProfile> SearchUsersByCompany(string searchValue);
    }
}
