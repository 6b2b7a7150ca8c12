/*
 * Role and priority enums, both numbered from 1; Admin is the highest role value but the lowest
 * priority number.
 */
using System.Collections.Generic;

namespace Automation.Foundation.Data
{
    public enum RoleID
    {
        User = 1,
        Developer,
        Admin
    }

    public enum PriorityID
    {
        Admin = 1,
        High,
        Normal,
        Low,
        Queue
    }
}
