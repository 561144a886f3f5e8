/*
 * Declares SMS_Type with two plain members, Nexmo and ChnCat.
 */
using System;

namespace InformTool.Enum
{
    public enum SMS_Type
    { 
        Nexmo,
        ChnCat
    }
}
