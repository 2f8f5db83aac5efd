using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitResponsePolicyDecisionClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct ResponsePolicyDecisionClassData
{
    public PolicyDecisionClassData ParentClass;
}
