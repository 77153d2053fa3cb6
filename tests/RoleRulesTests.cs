/*
 * Checks which role types each creating rank may assign, how an office type narrows that list, and
 * role lookup by name, all through static EncorePersonRole and Office calls. Assert.Equal compares
 * sequences in order, so each expected list also fixes the order in which roles are returned.
 */
using System.Collections.Generic;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.People;
using Encore.DataContainers.Security;
using Xunit;

namespace Encore.BL.Security.Tests
{
    public class RoleRulesTests
    {
        /// <summary>
        /// The five roles that both CompanyAdmin and Supervisor may assign, listed after each
        /// rank's own roles in the expected lists below.
        /// </summary>
        private static readonly EncoreRoleType[] AnyRank = { EncoreRoleType.Therapist, EncoreRoleType.ClinicalAssist,
            EncoreRoleType.Physician, EncoreRoleType.Reports, EncoreRoleType.Modem };

        [Fact]
        public void CreatorsAssignTheirOwnRankLowerRanksAndClinicalRoles()
        {
            List<EncoreRoleType> byCompanyAdmin = new List<EncoreRoleType> { EncoreRoleType.CompanyAdmin,
                EncoreRoleType.Administrator, EncoreRoleType.Supervisor };
            byCompanyAdmin.AddRange(AnyRank);
            List<EncoreRoleType> bySupervisor = new List<EncoreRoleType> { EncoreRoleType.Supervisor };
            bySupervisor.AddRange(AnyRank);

            Assert.Equal(byCompanyAdmin, EncorePersonRole.AllEncoreRolesAllowedToCreate(EncoreRoleType.CompanyAdmin));
            Assert.Equal(bySupervisor, EncorePersonRole.AllEncoreRolesAllowedToCreate(EncoreRoleType.Supervisor));
            // A SystemAdministrator may create every role, in the same order that AllEncoreRoles
            // gives.
            Assert.Equal(EncorePersonRole.AllEncoreRoles(), EncorePersonRole.AllEncoreRolesAllowedToCreate(EncoreRoleType.SystemAdministrator));
            // A clinical rank may create no roles at all.
            Assert.Empty(EncorePersonRole.AllEncoreRolesAllowedToCreate(EncoreRoleType.Therapist));
        }

        [Fact]
        public void OfficeTypesLimitTheRolesACreatorMayAssign()
        {
            IList<EncoreRoleType> billing = Office.GetAllowedRoleTypes(OfficeTypes.BillingOffice);

            Assert.Equal(new[] { EncoreRoleType.Administrator, EncoreRoleType.Physician, EncoreRoleType.Reports }, billing);
            // RolesAllowedToCreate keeps only the creator's roles that the office allows.
            // Supervisor's six roles and billing's three share only Physician and Reports, so
            // Administrator drops out.
            Assert.Equal(new[] { EncoreRoleType.Physician, EncoreRoleType.Reports },
                EncorePersonRole.RolesAllowedToCreate(EncoreRoleType.Supervisor, billing));
            Assert.Empty(Office.GetAllowedRoleTypes(OfficeTypes.Undefined));
        }

        [Fact]
        public void RoleNamesAreFoundRegardlessOfCaseAndUnknownNamesThrow()
        {
            Assert.Equal(EncoreRoleType.CompanyAdmin, EncorePersonRole.GetRoleType("companyadmin"));
            // The expected exception is the Encore.Exception type, not System.ArgumentException.
            Assert.Throws<Encore.Exception.ArgumentException>(() => EncorePersonRole.GetRoleType("Janitor"));
        }
    }
}
