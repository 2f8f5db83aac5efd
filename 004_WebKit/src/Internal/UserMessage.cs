/*
 * Declares the native calls for a WebKit user message. They create a message from a name and
 * optional GVariant parameters, optionally with a file-descriptor list, read its name, parameters
 * and descriptor list, and send a reply message.
 */
using System;
using System.Runtime.InteropServices;
using static GLib.AbiStructExtension;

#pragma warning disable CS1591, CS0612, CS0618


namespace WebKit.Internal {
	[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public partial class UserMessage
	{
		[DllImport("WebKit", EntryPoint = "webkit_user_message_get_type", CallingConvention = CallingConvention.Cdecl)]
		public static extern nuint GetGType();

		[DllImport("WebKit", EntryPoint = "webkit_user_message_get_fd_list", CallingConvention = CallingConvention.Cdecl)]
		[Version ("2.28")]
		public static extern IntPtr GetFdList(IntPtr message);

		/// <summary>
		/// The name comes back unowned, so it stays owned by the message.
		/// </summary>
		[DllImport("WebKit", EntryPoint = "webkit_user_message_get_name", CallingConvention = CallingConvention.Cdecl)]
		[Version ("2.28")]
		public static extern GLib.Internal.NonNullableUtf8StringUnownedHandle GetName(IntPtr message);

		/// <summary>
		/// The variant is returned unowned, so the message keeps its reference.
		/// </summary>
		[DllImport("WebKit", EntryPoint = "webkit_user_message_get_parameters", CallingConvention = CallingConvention.Cdecl)]
		[Version ("2.28")]
		public static extern GLib.Internal.VariantUnownedHandle GetParameters(IntPtr message);

		[DllImport("WebKit", EntryPoint = "webkit_user_message_send_reply", CallingConvention = CallingConvention.Cdecl)]
		[Version ("2.28")]
		public static extern void SendReply(IntPtr message, IntPtr reply);

		/// <summary>
		/// Parameters may be null, since the handle parameter is nullable.
		/// </summary>
		[DllImport("WebKit", EntryPoint = "webkit_user_message_new", CallingConvention = CallingConvention.Cdecl)]
		[Version ("2.28")]
		public static extern IntPtr New(GLib.Internal.NonNullableUtf8StringHandle name, GLib.Internal.VariantHandle? parameters);

		/// <summary>
		/// Like New, but also takes a descriptor list object as a raw pointer.
		/// </summary>
		[DllImport("WebKit", EntryPoint = "webkit_user_message_new_with_fd_list", CallingConvention = CallingConvention.Cdecl)]
		[Version ("2.28")]
		public static extern IntPtr NewWithFdList(GLib.Internal.NonNullableUtf8StringHandle name, GLib.Internal.VariantHandle? parameters, IntPtr fdList);

	}
}
