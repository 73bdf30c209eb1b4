/*
 * Reports whether an ExpandoObject has a member with the given name; any other kind of object
 * yields false, even if it has such a member.
 */
using System.Collections.Generic;
using System.Dynamic;

namespace Zalbezo.CoreUtils.Helpers
{
    public static class DynamicObjHelper
    {
        public static bool HasMember(dynamic obj, string memberName)
        {
            if (!(obj is ExpandoObject))
            {
                return false;
            }

            return ((IDictionary<string, object>) obj).ContainsKey(memberName);
        }
    }
}
