/*
 * Mirrors the native input method context class struct field by field, so a vtable can be read
 * from or filled in from managed code. Sequential layout means the field order must match the
 * native struct exactly: the parent class comes first, then thirteen callback slots, then sixteen
 * reserved slots. Each non-reserved callback is a cdecl delegate whose first argument is the
 * native context pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitInputMethodContextClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct InputMethodContextClassData
{
    /// <summary>
    /// The parent class is embedded by value, not as a pointer, so its data fills the start of this
    /// struct just as the native parent struct does.
    /// </summary>
    public GObject.Internal.ObjectClassData ParentClass;
    /// <summary>
    /// Delegate-typed fields marshal as native function pointers whenever the struct is copied to
    /// or from native memory.
    /// </summary>
    public PreeditStartedCallback PreeditStarted;
    public PreeditChangedCallback PreeditChanged;
    public PreeditFinishedCallback PreeditFinished;
    public CommittedCallback Committed;
    public DeleteSurroundingCallback DeleteSurrounding;
    public SetEnablePreeditCallback SetEnablePreedit;
    public GetPreeditCallback GetPreedit;
    public FilterKeyEventCallback FilterKeyEvent;
    public NotifyFocusInCallback NotifyFocusIn;
    public NotifyFocusOutCallback NotifyFocusOut;
    public NotifyCursorAreaCallback NotifyCursorArea;
    public NotifySurroundingCallback NotifySurrounding;
    public ResetCallback Reset;
    public WebkitReserved0Callback WebkitReserved0;
    public WebkitReserved1Callback WebkitReserved1;
    public WebkitReserved2Callback WebkitReserved2;
    public WebkitReserved3Callback WebkitReserved3;
    public WebkitReserved4Callback WebkitReserved4;
    public WebkitReserved5Callback WebkitReserved5;
    public WebkitReserved6Callback WebkitReserved6;
    public WebkitReserved7Callback WebkitReserved7;
    public WebkitReserved8Callback WebkitReserved8;
    public WebkitReserved9Callback WebkitReserved9;
    public WebkitReserved10Callback WebkitReserved10;
    public WebkitReserved11Callback WebkitReserved11;
    public WebkitReserved12Callback WebkitReserved12;
    public WebkitReserved13Callback WebkitReserved13;
    public WebkitReserved14Callback WebkitReserved14;
    public WebkitReserved15Callback WebkitReserved15;

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void PreeditStartedCallback(IntPtr context);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void PreeditChangedCallback(IntPtr context);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void PreeditFinishedCallback(IntPtr context);

    /// <summary>
    /// text arrives as a raw pointer, and the callback must convert it itself.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void CommittedCallback(IntPtr context, IntPtr text);

    /// <summary>
    /// offset is signed and may be negative, while n_chars is unsigned.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void DeleteSurroundingCallback(IntPtr context, int offset, uint n_chars);

    /// <summary>
    /// By default, bool marshals here as a 4-byte value, which matches the int-sized GLib gboolean.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void SetEnablePreeditCallback(IntPtr context, bool enabled);

    /// <summary>
    /// text, underlines and cursor_offset are all raw pointers, and the callback must handle them
    /// itself.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void GetPreeditCallback(IntPtr context, IntPtr text, IntPtr underlines, IntPtr cursor_offset);

    /// <summary>
    /// The bool return value marshals as a 4-byte value, the same as the SetEnablePreedit argument.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool FilterKeyEventCallback(IntPtr context, IntPtr key_event);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void NotifyFocusInCallback(IntPtr context);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void NotifyFocusOutCallback(IntPtr context);

    /// <summary>
    /// The area is four signed ints: x, y, width and height.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void NotifyCursorAreaCallback(IntPtr context, int x, int y, int width, int height);

    /// <summary>
    /// text is a raw pointer, and its length is passed alongside it in length. The indices are
    /// unsigned.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void NotifySurroundingCallback(IntPtr context, IntPtr text, uint length, uint cursor_index, uint selection_index);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void ResetCallback(IntPtr context);

    /// <summary>
    /// The reserved delegates take no arguments. They only give the reserved fields a
    /// function-pointer type, so that the slot count and total size match the native struct.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void WebkitReserved0Callback();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void WebkitReserved1Callback();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void WebkitReserved2Callback();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void WebkitReserved3Callback();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void WebkitReserved4Callback();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void WebkitReserved5Callback();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void WebkitReserved6Callback();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void WebkitReserved7Callback();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void WebkitReserved8Callback();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void WebkitReserved9Callback();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void WebkitReserved10Callback();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void WebkitReserved11Callback();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void WebkitReserved12Callback();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void WebkitReserved13Callback();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void WebkitReserved14Callback();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void WebkitReserved15Callback();
}
