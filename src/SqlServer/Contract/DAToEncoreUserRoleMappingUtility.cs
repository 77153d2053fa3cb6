using Encore.DataContainers.Security;

namespace Encore.SqlServer.Contract
{
    /// <summary>
    /// Maps the roles of Encore to their keys in the data store.
    /// </summary>
    public static class DAToEncoreUserRoleMappingUtility
    {
        /// <summary>
        /// Returns the data store's key of the role.
        /// </summary>
        public static int mapEAtoDAUserRoles(EncoreRoleType roleType)
        {
            return (int)roleType;
        }
    }
}
