/*
 * Lists the two database kinds, SqlServer and LocalDB, valued 0 and 1.
 */
using System.Data;
using System.Data.SqlClient;
using System.ComponentModel.Composition;
using Automation.Foundation.Common;

namespace Automation.Foundation.Data
{
    public enum DbType
    {
        SqlServer,
        LocalDB
    }
}
