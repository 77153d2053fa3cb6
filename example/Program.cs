/*
 * Wires in-memory data access objects into DIContext by name, seeds one company with a provider
 * office and a billing office, then drives UserManagement through creating, updating, locking and
 * password jobs. Each job's ValidationResults goes through Print, and the run ends by listing
 * every user and the stored audit rows. Registration must come before any UserManagement call,
 * because the library fetches its collaborators by name through DIContext.GetObject, which throws
 * when a name is missing.
 */
using System;
using System.Linq;
using System.Threading;
using Encore.BL.Security;
using Encore.BL.Validation;
using Encore.DAL.InMemory;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.Entity;
using Encore.DataContainers.People;
using Encore.DataContainers.Security;
using Encore.DI;
using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace Encore.Example
{
    /// <summary>
    /// The host's part: registers the data store stand-in and the library's own objects in DIContext, seeds one
    /// company, and runs a few jobs of UserManagement, printing what the library computed.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            InMemoryStore store = new InMemoryStore();
            // Each key must match the name the library looks up; AuditBL, for example, asks for
            // "AuditDataAccess".
            DIContext.RegisterObject("UserDataAccess", new UserDataAccess(store));
            DIContext.RegisterObject("SecurityDataAccess", new SecurityDataAccess(store));
            DIContext.RegisterObject("AppConfigDataAccess", new AppConfigDataAccess(store));
            DIContext.RegisterObject("DALTransaction", new DALTransaction(store));
            DIContext.RegisterObject("AuditDataAccess", new AuditDataAccess(store));
            DIContext.RegisterObject("FormsSecurityAdmin", new SecurityBase());
            DIContext.RegisterObject("EntitySettingsValidator", new EntitySettingsValidator());

            int companyId = store.AddCompany("Northside Therapy");
            int clinicId = store.AddOffice(companyId, "Northside Clinic", OfficeTypes.Provider, "1001", "55401");
            int billingId = store.AddOffice(companyId, "Northside Billing", OfficeTypes.BillingOffice, "1002", "55402");

            UserManagement users = new UserManagement();
            Print("create company admin nadmin", users.CreateUser(Profile("nadmin", "admin123", "Nora", "Adams", clinicId, EncoreRoleType.CompanyAdmin), "admin123", false));
            // From here on, AuditBL.LogAudit records this user's id as the actor when the
            // principal's identity is an EncoreIdentity; before this line it records 0.
            Thread.CurrentPrincipal = users.GetEncorePrincipal("nadmin");
            Print("create therapist tjones", users.CreateUser(Profile("tjones", "ther123", "Tom", "Jones", clinicId, EncoreRoleType.Therapist), "ther123", false));

            UserPersonProfile therapist = users.GetUserByName("tjones");
            // Person.Roles hands back the person's own list, so this changes the fetched profile
            // in place before it is passed to UpdateUserAndLock.
            therapist.WhoAmI.Roles.Add(new EncorePersonRole(EncoreRoleType.Reports));
            therapist.Locked = true;
            Print("update tjones: reports role, locked", users.UpdateUserAndLock(therapist, "tjones", null, false));
            Print("nadmin changes password", users.ChangePassword("nadmin", "admin123", "admin456", "admin456", false));
            Console.WriteLine("reset password of tjones: " + users.ResetPassword("tjones"));
            // The password "abc" and the second argument "abd" differ, and the last name is empty.
            Print("create bbrown without last name", users.CreateUser(Profile("bbrown", "abc", "Bea", "", billingId, EncoreRoleType.Reports), "abd", false));

            foreach (UserBrief user in users.GetAllEncoreUsers())
            {
                Console.WriteLine("user {0}: {1} {2}, admin role {3}, clinical role {4}, reports {5}, locked {6}, password expired {7}",
                    user.UserName, user.FirstName, user.LastName, user.AdminRole, user.ClinicalRole, user.HasReportingRole,
                    users.GetUserById(user.EncoreUserId).Locked, store.IsPasswordExpired(user.UserName));
            }
            foreach (AuditRow row in store.AuditRows)
            {
                Console.WriteLine("audit: {0} of user {1} by user {2} {3}", row.Action, row.UserId, row.AuditedByUserId, row.Details);
            }
        }

        private static void Print(string job, ValidationResults results)
        {
            // Valid results print "ok"; otherwise the messages are joined, so two failures "a" and
            // "b" print "job: a, b".
            Console.WriteLine("{0}: {1}", job, results.IsValid ? "ok" : string.Join(", ", results.Select(r => r.Message)));
        }

        private static UserPersonProfile Profile(string username, string password, string firstName, string lastName, int officeId, EncoreRoleType role)
        {
            // The office carries only its Id; name, type and company stay unset here.
            Person person = new Person { FirstName = firstName, LastName = lastName, PersonsOffice = new Office { Id = officeId } };
            person.Roles.Add(new EncorePersonRole(role));
            // The password is set on the profile and is also passed separately to CreateUser.
            return new UserPersonProfile { Username = username, Password = password, WhoAmI = person, Status = UserStatus.Active };
        }
    }
}
