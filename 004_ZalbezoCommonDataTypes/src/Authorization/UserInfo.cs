/*
 * Account details: user name, a SecureString password, full name, email and a whole-number
 * balance.
 */
using System;
using System.Security;

namespace Zalbezo.Common.DataTypes.Authorization
{
    public class UserInfo
    {
        public String UserName { get; set; }
        public SecureString Password { get; set; }
        public String FullName { get; set; }
        public String Email { get; set; }
        public Int32 Balance { get; set; }
    }
}
