// Stand-in for the SQL Server data store behind Encore.DAL.Interface (SQL Server can't be had here):
// its tables, in memory. Rows are immutable: a write replaces the row, so a copy of the lists is a snapshot.
using System;
using System.Collections.Generic;
using Encore.Auditor;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.Security;

namespace Encore.DAL.InMemory
{
    internal sealed record CompanyRow(int Id, string Name);

    internal sealed record OfficeRow(int Id, int CompanyId, string Name, OfficeTypes Type, string ShipToNumber, string PostalCode);

    internal sealed record PhysicianRow(int Id, int CompanyId, string FirstName, string LastName);

    internal sealed record InvitationRow(Guid InvitationGuid, int SendingUserId, int OfficeId, string Email, int UserId);

    /// <summary>
    /// One entry of the audit trail.
    /// </summary>
    public sealed record AuditRow(UserAction Action, int CompanyId, int OfficeId, int UserId, int PatientId, string Details, int AuditedByUserId, DateTime AuditedAt);

    internal sealed record UserRow
    {
        public int Id { get; init; }
        public Guid Guid { get; init; }
        public string Username { get; init; }
        public byte[] PasswordHash { get; init; }
        /// <summary>The previous five password hashes, newest first; not the current one.</summary>
        public IReadOnlyList<byte[]> History { get; init; }
        public bool Expired { get; init; }
        public UserStatus Status { get; init; }
        public bool Locked { get; init; }
        public string ExternalId { get; init; }
        public string FirstName { get; init; }
        public string MiddleName { get; init; }
        public string LastName { get; init; }
        public string Title { get; init; }
        public int OfficeId { get; init; }
        public IReadOnlyList<EncoreRoleType> Roles { get; init; }
        public int PhysicianId { get; init; }
    }

    /// <summary>
    /// The tables; Copy makes the snapshot a transaction rolls back to.
    /// </summary>
    internal sealed class Tables
    {
        public int LastId;
        public List<CompanyRow> Companies = new List<CompanyRow>();
        public List<OfficeRow> Offices = new List<OfficeRow>();
        public List<UserRow> Users = new List<UserRow>();
        public List<PhysicianRow> Physicians = new List<PhysicianRow>();
        public List<(string Username, int PhysicianId)> Authorizations = new List<(string, int)>();
        public List<InvitationRow> Invitations = new List<InvitationRow>();
        public Dictionary<(int UserId, int Preference), object> Preferences = new Dictionary<(int, int), object>();
        public List<(int PatientId, int UserId)> PatientAssignments = new List<(int, int)>();
        public Dictionary<int, IDictionary<string, string>> EntitySettings = new Dictionary<int, IDictionary<string, string>>();
        public List<AuditRow> Audits = new List<AuditRow>();

        public Tables Copy()
        {
            return new Tables
            {
                LastId = LastId,
                Companies = new List<CompanyRow>(Companies),
                Offices = new List<OfficeRow>(Offices),
                Users = new List<UserRow>(Users),
                Physicians = new List<PhysicianRow>(Physicians),
                Authorizations = new List<(string, int)>(Authorizations),
                Invitations = new List<InvitationRow>(Invitations),
                Preferences = new Dictionary<(int, int), object>(Preferences),
                PatientAssignments = new List<(int, int)>(PatientAssignments),
                EntitySettings = new Dictionary<int, IDictionary<string, string>>(EntitySettings),
                Audits = new List<AuditRow>(Audits)
            };
        }
    }
}
