/*
 * Holds ten user role keys as string constants, each value being the member name with a "user"
 * prefix.
 */
namespace Norvatec.FlowGate500.Infrastructure.GlobalNames
{
    public class UserRoleKey
    {
        /// <summary>
        /// Const values are copied into calling assemblies at compile time, so changing one
        /// requires rebuilding those callers.
        /// </summary>
        public const string AuthorizedCustomer1 = @"userAuthorizedCustomer1";
        public const string AuthorizedCustomer2 = @"userAuthorizedCustomer2";
        public const string AuthorizedCustomer3 = @"userAuthorizedCustomer3";
        public const string Customer1 = @"userCustomer1";
        public const string Customer2 = @"userCustomer2";
        public const string Customer3 = @"userCustomer3";
        public const string Factory = @"userFactory";
        public const string Guest = @"userGuest";
        public const string Service = @"userService";
        public const string Unknown = @"userUnknown";
    }
}
