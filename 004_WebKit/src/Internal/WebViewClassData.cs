/*
 * Mirrors the native web view class struct field for field. It holds the embedded base class data,
 * then one delegate-typed slot per overridable handler, then 31 reserved slots, followed by the
 * Cdecl delegate types those slots use. Because the layout is sequential, each slot's offset is
 * the sum of every field before it. Reordering, inserting or dropping a field shifts every later
 * slot, and native code would then read the wrong function pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitWebViewClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct WebViewClassData
{
    /// <summary>
    /// This field is embedded by value, not as a pointer, so the first handler slot starts only
    /// after the whole base class data, including its widget class and four reserved pointers.
    /// </summary>
    public WebViewBaseClassData Parent;
    /// <summary>
    /// Each delegate field marshals as one function pointer. A null delegate marshals as a zero
    /// pointer, which leaves that slot empty.
    /// </summary>
    public LoadChangedCallback LoadChanged;
    /// <summary>
    /// A bool return in these delegates marshals by default as a 4-byte value, which matches the
    /// int-sized gboolean that native handlers return.
    /// </summary>
    public LoadFailedCallback LoadFailed;
    /// <summary>
    /// Returns a raw pointer to the widget it creates. Nothing in this struct takes or releases a
    /// reference on that widget.
    /// </summary>
    public CreateCallback Create;
    public ReadyToShowCallback ReadyToShow;
    public RunAsModalCallback RunAsModal;
    public CloseCallback Close;
    public ScriptDialogCallback ScriptDialog;
    /// <summary>
    /// The decision comes as a raw pointer, together with a PolicyDecisionType value passed as its
    /// underlying integer.
    /// </summary>
    public DecidePolicyCallback DecidePolicy;
    public PermissionRequestCallback PermissionRequest;
    /// <summary>
    /// The modifiers come as an untyped uint bit mask.
    /// </summary>
    public MouseTargetChangedCallback MouseTargetChanged;
    public PrintCallback Print;
    public ResourceLoadStartedCallback ResourceLoadStarted;
    public EnterFullscreenCallback EnterFullscreen;
    public LeaveFullscreenCallback LeaveFullscreen;
    public RunFileChooserCallback RunFileChooser;
    public ContextMenuCallback ContextMenu;
    public ContextMenuDismissedCallback ContextMenuDismissed;
    public SubmitFormCallback SubmitForm;
    public InsecureContentDetectedCallback InsecureContentDetected;
    public WebProcessCrashedCallback WebProcessCrashed;
    public AuthenticateCallback Authenticate;
    /// <summary>
    /// TLS problems come as a Gio.TlsCertificateFlags value, so several certificate errors can be
    /// set at once as combined bits.
    /// </summary>
    public LoadFailedWithTlsErrorsCallback LoadFailedWithTlsErrors;
    public ShowNotificationCallback ShowNotification;
    public RunColorChooserCallback RunColorChooser;
    public ShowOptionMenuCallback ShowOptionMenu;
    /// <summary>
    /// The termination reason is passed as the WebProcessTerminationReason enum, marshaled as its
    /// underlying integer.
    /// </summary>
    public WebProcessTerminatedCallback WebProcessTerminated;
    public UserMessageReceivedCallback UserMessageReceived;
    public QueryPermissionStateCallback QueryPermissionState;
    /// <summary>
    /// Slots 0 to 30, 31 in all, have no handler of their own. They keep the managed struct the
    /// same size as the native class struct.
    /// </summary>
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
    public WebkitReserved16Callback WebkitReserved16;
    public WebkitReserved17Callback WebkitReserved17;
    public WebkitReserved18Callback WebkitReserved18;
    public WebkitReserved19Callback WebkitReserved19;
    public WebkitReserved20Callback WebkitReserved20;
    public WebkitReserved21Callback WebkitReserved21;
    public WebkitReserved22Callback WebkitReserved22;
    public WebkitReserved23Callback WebkitReserved23;
    public WebkitReserved24Callback WebkitReserved24;
    public WebkitReserved25Callback WebkitReserved25;
    public WebkitReserved26Callback WebkitReserved26;
    public WebkitReserved27Callback WebkitReserved27;
    public WebkitReserved28Callback WebkitReserved28;
    public WebkitReserved29Callback WebkitReserved29;
    /// <summary>
    /// This is the last field, so Marshal.SizeOf of this struct ends with this slot.
    /// </summary>
    public WebkitReserved30Callback WebkitReserved30;

    /// <summary>
    /// Cdecl matches the C calling convention of the native library. A delegate stored in a slot
    /// must be kept reachable by its owner for as long as native code may call it, because the
    /// marshaled function pointer does not keep the delegate alive.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void LoadChangedCallback(IntPtr web_view, WebKit.LoadEvent load_event);

    /// <summary>
    /// The failing URI and the error come as raw pointers. The handler has to marshal them into a
    /// string or an error object itself.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool LoadFailedCallback(IntPtr web_view, WebKit.LoadEvent load_event, IntPtr failing_uri, IntPtr error);

    /// <summary>
    /// The navigation action is a raw pointer, and the returned pointer is handed back to native
    /// code unchanged.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate IntPtr CreateCallback(IntPtr web_view, IntPtr navigation_action);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void ReadyToShowCallback(IntPtr web_view);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void RunAsModalCallback(IntPtr web_view);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void CloseCallback(IntPtr web_view);

    /// <summary>
    /// As in most of these types, native objects arrive as IntPtr rather than handle types, so no
    /// ownership is taken or released on entry.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool ScriptDialogCallback(IntPtr web_view, IntPtr dialog);

    /// <summary>
    /// The type parameter tells the handler which kind of decision the pointer refers to.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool DecidePolicyCallback(IntPtr web_view, IntPtr decision, WebKit.PolicyDecisionType type);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool PermissionRequestCallback(IntPtr web_view, IntPtr permission_request);

    /// <summary>
    /// modifiers is the same raw uint mask that the MouseTargetChanged slot receives.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void MouseTargetChangedCallback(IntPtr web_view, IntPtr hit_test_result, uint modifiers);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool PrintCallback(IntPtr web_view, IntPtr print_operation);

    /// <summary>
    /// Both resource and request are raw pointers to native objects.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void ResourceLoadStartedCallback(IntPtr web_view, IntPtr resource, IntPtr request);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool EnterFullscreenCallback(IntPtr web_view);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool LeaveFullscreenCallback(IntPtr web_view);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool RunFileChooserCallback(IntPtr web_view, IntPtr request);

    /// <summary>
    /// The handler receives two raw pointers: the menu and the hit test result it was opened for.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool ContextMenuCallback(IntPtr web_view, IntPtr context_menu, IntPtr hit_test_result);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void ContextMenuDismissedCallback(IntPtr web_view);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void SubmitFormCallback(IntPtr web_view, IntPtr request);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void InsecureContentDetectedCallback(IntPtr web_view, WebKit.InsecureContentEvent @event);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool WebProcessCrashedCallback(IntPtr web_view);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool AuthenticateCallback(IntPtr web_view, IntPtr request);

    /// <summary>
    /// certificate is a raw pointer, while errors is already typed as the Gio flags enum.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool LoadFailedWithTlsErrorsCallback(IntPtr web_view, IntPtr failing_uri, IntPtr certificate, Gio.TlsCertificateFlags errors);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool ShowNotificationCallback(IntPtr web_view, IntPtr notification);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool RunColorChooserCallback(IntPtr web_view, IntPtr request);

    /// <summary>
    /// rectangle is passed as a raw pointer, so reading it needs explicit marshaling.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool ShowOptionMenuCallback(IntPtr web_view, IntPtr menu, IntPtr rectangle);

    /// <summary>
    /// This is the only handler that receives the termination reason enum.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void WebProcessTerminatedCallback(IntPtr web_view, WebKit.WebProcessTerminationReason reason);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool UserMessageReceivedCallback(IntPtr web_view, IntPtr message);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool QueryPermissionStateCallback(IntPtr web_view, IntPtr query);

    /// <summary>
    /// The reserved callback types take no arguments and return nothing. They only give the
    /// reserved slots a function-pointer type.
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

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void WebkitReserved16Callback();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void WebkitReserved17Callback();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void WebkitReserved18Callback();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void WebkitReserved19Callback();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void WebkitReserved20Callback();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void WebkitReserved21Callback();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void WebkitReserved22Callback();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void WebkitReserved23Callback();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void WebkitReserved24Callback();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void WebkitReserved25Callback();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void WebkitReserved26Callback();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void WebkitReserved27Callback();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void WebkitReserved28Callback();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void WebkitReserved29Callback();

    /// <summary>
    /// This is the type of the last reserved slot, WebkitReserved30.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void WebkitReserved30Callback();
}
