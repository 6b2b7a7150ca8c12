/*
 * Table layout directions and the three task kinds, MEF, Executable and API, numbered from 0.
 */
using Automation.Foundation.Data;
using System.ComponentModel.Composition;
using Automation.Foundation.Common;

namespace Automation.Foundation
{
    public enum TableDirections
    {
        Vertical = 0,
        Horizontal = 1
    }

    public enum TaskType
    {
        MEF = 0,
        Executable = 1,
        API = 2
    }
}
