/*
 * Base for job tests that share one in-memory store, built and registered in DIContext by a static
 * initializer, so registration happens once per process. Each test instance opens its own
 * transaction on that store, seeds a company with a provider office and a billing office, and
 * Dispose rolls all of it back. Helpers build profiles, create users through UserManagement, read
 * validation messages and sign users in.
 */
using System;
using System.Linq;
using System.Threading;
using Encore.BL.Validation;
using Encore.DAL.InMemory;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.People;
using Encore.DataContainers.Security;
using Encore.DI;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Xunit;

// DIContext, Thread.CurrentPrincipal, AppContext switches and the facade singleton are process-wide.
[assembly: CollectionBehavior(CollectionBehavior.CollectionPerAssembly)]

namespace Encore.BL.Security.Tests
{
    /// <summary>
    /// A test of a job as a host runs it: the stand-ins and the library's own objects registered in DIContext once
    /// per run, one company with a provider and a billing office, and every change of the test rolled back after it.
    /// </summary>
    public abstract class JobTest : IDisposable
    {
        protected const string Password = "pass123";
        /// <summary>
        /// A static field initializer, so Register runs once for the abstract class, not once per
        /// test.
        /// </summary>
        protected static readonly InMemoryStore Store = Register();
        /// <summary>
        /// A transaction separate from the one registered in DIContext, but on the same store.
        /// </summary>
        private readonly DALTransaction isolation = new DALTransaction(Store);
        protected readonly int CompanyId;
        protected readonly int ClinicId;
        protected readonly int BillingId;
        protected readonly UserManagement Users;

        protected JobTest()
        {
            // Must come before seeding so the company and offices are rolled back too; otherwise
            // every test would add another company.
            isolation.BeginTransaction();
            CompanyId = Store.AddCompany("Northside Therapy");
            ClinicId = Store.AddOffice(CompanyId, "Northside Clinic", OfficeTypes.Provider, "1001", "55401");
            BillingId = Store.AddOffice(CompanyId, "Northside Billing", OfficeTypes.BillingOffice, "1002", "55402");
            Users = new UserManagement();
        }

        private static InMemoryStore Register()
        {
            // Every data access gets this same store, so they all see each other's changes.
            InMemoryStore store = new InMemoryStore();
            DIContext.RegisterObject("UserDataAccess", new UserDataAccess(store));
            DIContext.RegisterObject("SecurityDataAccess", new SecurityDataAccess(store));
            DIContext.RegisterObject("AppConfigDataAccess", new AppConfigDataAccess(store));
            DIContext.RegisterObject("DALTransaction", new DALTransaction(store));
            DIContext.RegisterObject("AuditDataAccess", new AuditDataAccess(store));
            DIContext.RegisterObject("FormsSecurityAdmin", new SecurityBase());
            DIContext.RegisterObject("EntitySettingsValidator", new EntitySettingsValidator());
            return store;
        }

        public void Dispose()
        {
            // The principal and switch are process-wide, so they are reset here or they would leak
            // into the next test.
            isolation.RollbackTransaction();
            Thread.CurrentPrincipal = null;
            AppContext.SetSwitch("AllowClinicalAssistant", false);
        }

        /// <summary>A profile named "F" + username and "L" + username, with the password and roles.</summary>
        protected static UserPersonProfile NewProfile(string username, int officeId, params EncoreRoleType[] roles)
        {
            Person person = new Person { FirstName = "F" + username, LastName = "L" + username, PersonsOffice = new Office { Id = officeId } };
            foreach (EncoreRoleType role in roles)
            {
                // For example, username "amy" with Physician gives person "Famy Lamy" holding a
                // Physician named "Dr Lamy"; other roles are wrapped as they are.
                person.Roles.Add(role == EncoreRoleType.Physician
                    ? new Physician { FirstName = "Dr", LastName = "L" + username } : new EncorePersonRole(role));
            }
            return new UserPersonProfile { Username = username, Password = Password, WhoAmI = person, Status = UserStatus.Active };
        }

        protected UserPersonProfile Create(string username, int officeId, params EncoreRoleType[] roles)
        {
            // Asserts here so a failed creation fails the test at once; the user is then read back
            // by name.
            Assert.True(Users.CreateUser(NewProfile(username, officeId, roles), Password, false).IsValid);
            return Users.GetUserByName(username);
        }

        internal static string[] Messages(ValidationResults results)
        {
            // Keeps result order; empty results give an empty array.
            return results.Select(r => r.Message).ToArray();
        }

        protected void SignIn(string username)
        {
            Thread.CurrentPrincipal = Users.GetEncorePrincipal(username);
        }
    }
}
