/*
 * Enumerations for a parameter's input control, including Empty as -1, and its Open, Locked or
 * Hidden state.
 */
using System;

namespace Automation.Foundation
{
    public enum InterfaceType
    {
        Empty = -1,
        NotSpecified = 0,
        TextBox = 1,
        Checkbox = 2,
        DropDown = 3,
        DateTime = 4,
        TextArea = 5,
        Secret = 7,
        FileUpload = 8
    }

    public enum ParameterType
    {
        Open = 0,
        Locked = 1,
        Hidden = 2
    }
}
