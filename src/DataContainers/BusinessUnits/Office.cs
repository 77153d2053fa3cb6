using System.Collections.Generic;
using Encore.DataContainers.Security;

namespace Encore.DataContainers.BusinessUnits
{
    /// <summary>
    /// An office of a company, where users work.
    /// </summary>
    public class Office
    {
        /// <summary>The office's key.</summary>
        public int Id { get; set; }

        /// <summary>The office's name.</summary>
        public string Name { get; set; }

        /// <summary>The kind of office.</summary>
        public OfficeTypes Type { get; set; }

        /// <summary>The company the office belongs to.</summary>
        public Company ParentCompany { get; set; }

        /// <summary>The office's ship-to number.</summary>
        public string ShipToNumber { get; set; }

        /// <summary>The office's postal code.</summary>
        public string PostalCode { get; set; }

        /// <summary>
        /// Returns a new list of the roles a user of an office of the given type may hold.
        /// </summary>
        /// <param name="officeType">The kind of office.</param>
        /// <returns>The roles; none for an undefined office.</returns>
        public static IList<EncoreRoleType> GetAllowedRoleTypes(OfficeTypes officeType)
        {
            switch (officeType)
            {
                case OfficeTypes.Provider:
                    return new List<EncoreRoleType> { EncoreRoleType.CompanyAdmin, EncoreRoleType.Administrator,
                        EncoreRoleType.Supervisor, EncoreRoleType.Therapist, EncoreRoleType.ClinicalAssist,
                        EncoreRoleType.Reports, EncoreRoleType.Modem };
                case OfficeTypes.BillingOffice:
                    return new List<EncoreRoleType> { EncoreRoleType.Administrator, EncoreRoleType.Physician,
                        EncoreRoleType.Reports };
                default:
                    return new List<EncoreRoleType>();
            }
        }
    }
}
