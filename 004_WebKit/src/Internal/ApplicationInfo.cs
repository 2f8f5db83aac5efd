/*
 * Binds the native application-info record for P/Invoke: ApplicationInfo declares static entry
 * points in the WebKit native library, and the handle classes carry the record's pointer across
 * those calls. The shared base handle compares by pointer value and duplicates records through
 * GObject boxed copy, keyed on the type id from GetGType. The owned variant frees its pointer with
 * boxed free when disposed or finalized. The unowned variant is built with ownsHandle false, so
 * the runtime never releases it. Native calls declared to return an owned handle hand the record
 * over to managed code.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Runtime.InteropServices;

namespace WebKit.Internal {
	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	public abstract class ApplicationInfoHandle : SafeHandle, IEquatable<ApplicationInfoHandle>
	{
		
		/// <summary>
		/// A zero pointer counts as invalid, so the runtime skips ReleaseHandle for wrappers that
		/// never received a pointer, such as NullHandle.
		/// </summary>
		public override sealed bool IsInvalid => handle == IntPtr.Zero;
		
		protected ApplicationInfoHandle (bool ownsHandle) : base (IntPtr.Zero, ownsHandle)
		{
		}
		
		/// <summary>
		/// The boxed copy is a new native instance that this owned wrapper frees on release,
		/// independent of the source handle.
		/// </summary>
		public ApplicationInfoOwnedHandle OwnedCopy () => new ApplicationInfoOwnedHandle (GObject.Internal.Functions.BoxedCopy (ApplicationInfo.GetGType (), handle));
		public ApplicationInfoUnownedHandle UnownedCopy () => new ApplicationInfoUnownedHandle (GObject.Internal.Functions.BoxedCopy (ApplicationInfo.GetGType (), handle));
		
		/// <summary>
		/// Equality is by native address, so two wrappers around one pointer are equal and share
		/// the hash from GetHashCode.
		/// </summary>
		public bool Equals (ApplicationInfoHandle? other)
		{
			if (other is null)
				return false;
			
			if (ReferenceEquals (this, other))
				return true;
			
			return handle.Equals (other.handle);
		}
		
		public override bool Equals (object? obj)
			=> ReferenceEquals (this, obj) || obj is ApplicationInfoHandle handle && Equals (handle);
		
		public override int GetHashCode () => handle.GetHashCode ();
	}
	
	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	public class ApplicationInfo {
		[DllImport ("WebKit", EntryPoint = "webkit_application_info_new")]
		[Version ("2.18")]
		public static extern ApplicationInfoOwnedHandle New();
		
		[DllImport ("WebKit", EntryPoint = "webkit_application_info_get_type")]
		public static extern nuint GetGType();
		
		[DllImport ("WebKit", EntryPoint = "webkit_application_info_get_name")]
		[Version ("2.18")]
		public static extern GLib.Internal.NonNullableUtf8StringUnownedHandle GetName(ApplicationInfoHandle info);
		
		[DllImport ("WebKit", EntryPoint = "webkit_application_info_get_version")]
		[Version ("2.18")]
		public static extern void GetVersion(ApplicationInfoHandle info, out ulong major, out ulong minor, out ulong micro);
		
		/// <summary>
		/// The record comes back as an owned handle, so releasing that wrapper frees it through
		/// boxed free.
		/// </summary>
		[DllImport ("WebKit", EntryPoint = "webkit_application_info_ref")]
		[Version ("2.18")]
		public static extern ApplicationInfoOwnedHandle Ref(ApplicationInfoHandle info);
		
		[DllImport ("WebKit", EntryPoint = "webkit_application_info_set_name")]
		[Version ("2.18")]
		public static extern void SetName(ApplicationInfoHandle info, GLib.Internal.NonNullableUtf8StringHandle name);
		
		[DllImport ("WebKit", EntryPoint = "webkit_application_info_set_version")]
		[Version ("2.18")]
		public static extern void SetVersion(ApplicationInfoHandle info, ulong major, ulong minor, ulong micro);
		
		[DllImport ("WebKit", EntryPoint = "webkit_application_info_unref")]
		[Version ("2.18")]
		public static extern void Unref(ApplicationInfoHandle info);
	}

	public class ApplicationInfoUnownedHandle : ApplicationInfoHandle
	{
		private static ApplicationInfoUnownedHandle? nullHandle;
		/// <summary>
		/// Lazily created wrapper with a zero pointer, used to pass no record. The check is not
		/// synchronized, so racing first calls may each build one.
		/// </summary>
		public static ApplicationInfoUnownedHandle NullHandle => nullHandle ?? (nullHandle = new ApplicationInfoUnownedHandle ());

		internal ApplicationInfoUnownedHandle () : base (false)
		{
		}

		public ApplicationInfoUnownedHandle (IntPtr ptr) : base (false)
		{
			SetHandle (ptr);
		}

		protected override bool ReleaseHandle () => throw new Exception("UnownedHandle must not be freed");
	}
	
	public class ApplicationInfoOwnedHandle : ApplicationInfoHandle
	{
		internal ApplicationInfoOwnedHandle () : base (true)
		{
		}

		public ApplicationInfoOwnedHandle (IntPtr ptr) : base (true)
		{
			SetHandle (ptr);
		}
		
		/// <summary>
		/// Leaves the caller's pointer untouched and wraps a boxed copy of it, giving managed code
		/// a record it may free.
		/// </summary>
		public static ApplicationInfoOwnedHandle FromUnowned(IntPtr ptr) => new ApplicationInfoOwnedHandle (GObject.Internal.Functions.BoxedCopy (ApplicationInfo.GetGType (), ptr));
		
		internal void SetMemoryPressure () {
		}
		
		protected override bool ReleaseHandle ()
		{
			GObject.Internal.Functions.BoxedFree (ApplicationInfo.GetGType (), handle);
			return true;
		}
	}
} // WebKit.Internal
