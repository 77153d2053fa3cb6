// Stand-in for the SQL Server data store behind Encore.DAL.Interface (SQL Server can't be had here):
// one store in memory, shared by the data access classes of this folder.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Encore.DataContainers.BusinessUnits;
using Encore.Exception;

namespace Encore.DAL.InMemory
{
    /// <summary>
    /// The data store. A host seeds its companies, offices and patient assignments through it.
    /// </summary>
    public class InMemoryStore
    {
        internal Tables Data = new Tables();

        /// <summary>Stores a company and returns its id.</summary>
        public int AddCompany(string name)
        {
            int id = NextId();
            Data.Companies.Add(new CompanyRow(id, name));
            return id;
        }

        /// <summary>Stores an office of the company and returns its id.</summary>
        public int AddOffice(int companyId, string name, OfficeTypes type, string shipToNumber, string postalCode)
        {
            int id = NextId();
            Data.Offices.Add(new OfficeRow(id, companyId, name, type, shipToNumber, postalCode));
            return id;
        }

        /// <summary>Assigns a patient to the user.</summary>
        public void AssignPatient(int patientId, int userId)
        {
            Data.PatientAssignments.Add((patientId, userId));
        }

        /// <summary>The audit trail, oldest first.</summary>
        public IList<AuditRow> AuditRows
        {
            get { return new List<AuditRow>(Data.Audits); }
        }

        /// <summary>Returns the stored settings of the entity, or null.</summary>
        public IDictionary<string, string> GetEntitySettings(int entityId)
        {
            IDictionary<string, string> settings;
            return Data.EntitySettings.TryGetValue(entityId, out settings) ? new Dictionary<string, string>(settings) : null;
        }

        /// <summary>True when the user's password is expired and must be changed at the next sign-in.</summary>
        public bool IsPasswordExpired(string username)
        {
            return RequireUser(username).Expired;
        }

        internal int NextId()
        {
            return ++Data.LastId;
        }

        internal UserRow FindUser(string username)
        {
            return Data.Users.Find(u => string.Equals(u.Username, username, StringComparison.OrdinalIgnoreCase));
        }

        internal UserRow RequireUser(string username)
        {
            UserRow user = FindUser(username);
            if (user == null)
            {
                throw new DataAccessException("Unknown user " + username, null);
            }
            return user;
        }

        internal void Replace(UserRow user, UserRow updated)
        {
            Data.Users[Data.Users.IndexOf(user)] = updated;
        }

        /// <summary>The SHA-1 hash of the password's ASCII bytes.</summary>
        internal static byte[] Hash(string password)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                return sha1.ComputeHash(Encoding.ASCII.GetBytes(password ?? string.Empty));
            }
        }

        /// <summary>The user with a new, unexpired password; the old hash goes to the five of the history.</summary>
        internal static UserRow WithPassword(UserRow user, byte[] passwordHash)
        {
            return user with
            {
                PasswordHash = passwordHash,
                History = new[] { user.PasswordHash }.Concat(user.History).Take(5).ToList(),
                Expired = false
            };
        }
    }
}
