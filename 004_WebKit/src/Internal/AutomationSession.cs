/*
 * Declares native entry points for an automation session, passing the session as a raw pointer,
 * and links it to the application-info record. GetApplicationInfo returns an unowned handle, so
 * the record stays with the session and is never freed through that wrapper; SetApplicationInfo
 * accepts owned or unowned handles through their common base.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Runtime.InteropServices;

namespace WebKit.Internal {
	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	public class AutomationSession {
		[DllImport ("WebKit", EntryPoint = "webkit_automation_session_get_type")]
		public static extern nuint GetGType();
		
		[DllImport ("WebKit", EntryPoint = "webkit_automation_session_get_application_info")]
		[Version ("2.18")]
		public static extern ApplicationInfoUnownedHandle GetApplicationInfo(IntPtr /* WebKitAutomationSession* */ session);
		
		[DllImport ("WebKit", EntryPoint = "webkit_automation_session_get_id")]
		[Version ("2.18")]
		public static extern GLib.Internal.NonNullableUtf8StringUnownedHandle GetId(IntPtr /* WebKitAutomationSession* */ session);
		
		[DllImport ("WebKit", EntryPoint = "webkit_automation_session_set_application_info")]
		[Version ("2.18")]
		public static extern void SetApplicationInfo(
			IntPtr /* WebKitAutomationSession* */ session,
			ApplicationInfoHandle info
		);
	}
}
