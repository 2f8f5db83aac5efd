/*
 * Gives managed access to one native WebViewClassData struct: a Parent WebViewBaseClassData plus
 * many members typed with the struct's nested callback types. Each getter in the abstract base
 * first rejects a closed or zero handle. It then marshals the whole struct from the pointer and
 * returns one member, so every call yields a fresh snapshot rather than a live view. The unowned
 * subclass borrows a pointer and can Copy it into GLib memory. The owned subclass holds such
 * memory, allocates default-filled structs through Create and frees them with GLib on release.
 * Equality and hashing use the raw address only.
 */
using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal {
	[System.Runtime.Versioning.UnsupportedOSPlatform ("OSX")]
	[System.Runtime.Versioning.UnsupportedOSPlatform ("Windows")]
	public  abstract class WebViewClassHandle : SafeHandle {
		/// <summary>
		/// Zero is the only invalid value; NullHandle relies on this, and every getter below checks
		/// it.
		/// </summary>
		public sealed override bool IsInvalid { 
			get {
				return handle == IntPtr.Zero;
			}
		}
		
		/// <summary>
		/// The handle starts at zero, and subclasses set the pointer afterwards through SetHandle.
		/// ownsHandle decides whether SafeHandle will ever call ReleaseHandle.
		/// </summary>
		protected WebViewClassHandle (bool ownsHandle) : base (IntPtr.Zero, ownsHandle)
		{
		}
		/// <summary>
		/// Returns a copy of the embedded parent struct. PtrToStructure has already copied it out,
		/// so changing the returned value does not touch native memory.
		/// </summary>
		public WebViewBaseClassData GetParent()
		{
			// IsClosed catches a disposed handle, whose owned memory may already be freed.
			// IsInvalid catches the zero pointer of NullHandle. Reading in either case would
			// dereference memory the handle no longer stands for.
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			// The struct is read whole, so each getter costs a full struct marshal, not just the
			// size of the one member it returns.
			return  Marshal.PtrToStructure<WebViewClassData>(handle).Parent;
		}
		/// <summary>
		/// The getters from here on share the same guard and read pattern and differ only in the
		/// member they select. A member added to WebViewClassData needs its own getter written the
		/// same way.
		/// </summary>
		public WebViewClassData.LoadChangedCallback GetLoadChanged()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).LoadChanged;
		}
		/// <summary>
		/// Two getters called back to back read native memory twice. If native code rewrites the
		/// struct between them, their results can come from different states.
		/// </summary>
		public WebViewClassData.LoadFailedCallback GetLoadFailed()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).LoadFailed;
		}
		/// <summary>
		/// This returns the Create member of the data struct. It is unrelated to
		/// WebViewClassOwnedHandle.Create, which allocates memory.
		/// </summary>
		public WebViewClassData.CreateCallback GetCreate()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).Create;
		}
		/// <summary>
		/// On an unusable handle this throws InvalidOperationException rather than returning a
		/// default, so code holding NullHandle must expect the exception.
		/// </summary>
		public WebViewClassData.ReadyToShowCallback GetReadyToShow()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).ReadyToShow;
		}
		public WebViewClassData.RunAsModalCallback GetRunAsModal()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).RunAsModal;
		}
		/// <summary>
		/// This only reads the Close member. Closing the SafeHandle itself goes through its Close
		/// or Dispose methods, after which this getter throws.
		/// </summary>
		public WebViewClassData.CloseCallback GetClose()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).Close;
		}
		public WebViewClassData.ScriptDialogCallback GetScriptDialog()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).ScriptDialog;
		}
		public WebViewClassData.DecidePolicyCallback GetDecidePolicy()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).DecidePolicy;
		}
		/// <summary>
		/// Where this member sits in native memory is fixed by WebViewClassData's layout, not by
		/// this getter. Reordering fields there changes what every getter reads.
		/// </summary>
		public WebViewClassData.PermissionRequestCallback GetPermissionRequest()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).PermissionRequest;
		}
		public WebViewClassData.MouseTargetChangedCallback GetMouseTargetChanged()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).MouseTargetChanged;
		}
		public WebViewClassData.PrintCallback GetPrint()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).Print;
		}
		public WebViewClassData.ResourceLoadStartedCallback GetResourceLoadStarted()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).ResourceLoadStarted;
		}
		/// <summary>
		/// On an owned handle made by Copy, this reads the GLib duplicate. Later native changes to
		/// the source struct are not seen here.
		/// </summary>
		public WebViewClassData.EnterFullscreenCallback GetEnterFullscreen()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).EnterFullscreen;
		}
		public WebViewClassData.LeaveFullscreenCallback GetLeaveFullscreen()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).LeaveFullscreen;
		}
		public WebViewClassData.RunFileChooserCallback GetRunFileChooser()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).RunFileChooser;
		}
		public WebViewClassData.ContextMenuCallback GetContextMenu()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).ContextMenu;
		}
		/// <summary>
		/// No check is made for an unset member; the value is returned exactly as marshalled, so
		/// callers deal with a default themselves.
		/// </summary>
		public WebViewClassData.ContextMenuDismissedCallback GetContextMenuDismissed()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).ContextMenuDismissed;
		}
		public WebViewClassData.SubmitFormCallback GetSubmitForm()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).SubmitForm;
		}
		public WebViewClassData.InsecureContentDetectedCallback GetInsecureContentDetected()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).InsecureContentDetected;
		}
		public WebViewClassData.WebProcessCrashedCallback GetWebProcessCrashed()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).WebProcessCrashed;
		}
		public WebViewClassData.AuthenticateCallback GetAuthenticate()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).Authenticate;
		}
		public WebViewClassData.LoadFailedWithTlsErrorsCallback GetLoadFailedWithTlsErrors()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).LoadFailedWithTlsErrors;
		}
		public WebViewClassData.ShowNotificationCallback GetShowNotification()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).ShowNotification;
		}
		public WebViewClassData.RunColorChooserCallback GetRunColorChooser()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).RunColorChooser;
		}
		public WebViewClassData.ShowOptionMenuCallback GetShowOptionMenu()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).ShowOptionMenu;
		}
		/// <summary>
		/// Only the handle state is checked beforehand. Exceptions from PtrToStructure itself, such
		/// as a struct that cannot be marshalled, propagate unchanged.
		/// </summary>
		public WebViewClassData.WebProcessTerminatedCallback GetWebProcessTerminated()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).WebProcessTerminated;
		}
		public WebViewClassData.UserMessageReceivedCallback GetUserMessageReceived()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).UserMessageReceived;
		}
		public WebViewClassData.QueryPermissionStateCallback GetQueryPermissionState()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).QueryPermissionState;
		}
		/// <summary>
		/// WebkitReserved0 to WebkitReserved30 are 31 members read the same way. Each one counts
		/// toward Marshal.SizeOf&lt;WebViewClassData&gt;(), which Copy, Create, UnownedCopy and the
		/// array stride all use, so removing one shrinks every copy.
		/// </summary>
		public WebViewClassData.WebkitReserved0Callback GetWebkitReserved0()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).WebkitReserved0;
		}
		public WebViewClassData.WebkitReserved1Callback GetWebkitReserved1()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).WebkitReserved1;
		}
		/// <summary>
		/// Nothing in this class interprets the reserved members; the getters only expose whatever
		/// value the struct holds.
		/// </summary>
		public WebViewClassData.WebkitReserved2Callback GetWebkitReserved2()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).WebkitReserved2;
		}
		public WebViewClassData.WebkitReserved3Callback GetWebkitReserved3()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).WebkitReserved3;
		}
		public WebViewClassData.WebkitReserved4Callback GetWebkitReserved4()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).WebkitReserved4;
		}
		public WebViewClassData.WebkitReserved5Callback GetWebkitReserved5()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).WebkitReserved5;
		}
		public WebViewClassData.WebkitReserved6Callback GetWebkitReserved6()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).WebkitReserved6;
		}
		public WebViewClassData.WebkitReserved7Callback GetWebkitReserved7()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).WebkitReserved7;
		}
		public WebViewClassData.WebkitReserved8Callback GetWebkitReserved8()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).WebkitReserved8;
		}
		public WebViewClassData.WebkitReserved9Callback GetWebkitReserved9()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).WebkitReserved9;
		}
		public WebViewClassData.WebkitReserved10Callback GetWebkitReserved10()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).WebkitReserved10;
		}
		public WebViewClassData.WebkitReserved11Callback GetWebkitReserved11()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).WebkitReserved11;
		}
		/// <summary>
		/// For a handle from WebViewClassOwnedHandle.Create, every member comes from new
		/// WebViewClassData(). This getter therefore returns the member type's default until
		/// something writes the block.
		/// </summary>
		public WebViewClassData.WebkitReserved12Callback GetWebkitReserved12()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).WebkitReserved12;
		}
		public WebViewClassData.WebkitReserved13Callback GetWebkitReserved13()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).WebkitReserved13;
		}
		public WebViewClassData.WebkitReserved14Callback GetWebkitReserved14()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).WebkitReserved14;
		}
		public WebViewClassData.WebkitReserved15Callback GetWebkitReserved15()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).WebkitReserved15;
		}
		public WebViewClassData.WebkitReserved16Callback GetWebkitReserved16()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).WebkitReserved16;
		}
		public WebViewClassData.WebkitReserved17Callback GetWebkitReserved17()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).WebkitReserved17;
		}
		/// <summary>
		/// On an unowned handle, the value comes straight from native memory the handle does not
		/// control. It stays readable only while that memory's owner keeps it alive.
		/// </summary>
		public WebViewClassData.WebkitReserved18Callback GetWebkitReserved18()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).WebkitReserved18;
		}
		public WebViewClassData.WebkitReserved19Callback GetWebkitReserved19()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).WebkitReserved19;
		}
		public WebViewClassData.WebkitReserved20Callback GetWebkitReserved20()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).WebkitReserved20;
		}
		public WebViewClassData.WebkitReserved21Callback GetWebkitReserved21()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).WebkitReserved21;
		}
		public WebViewClassData.WebkitReserved22Callback GetWebkitReserved22()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).WebkitReserved22;
		}
		public WebViewClassData.WebkitReserved23Callback GetWebkitReserved23()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).WebkitReserved23;
		}
		/// <summary>
		/// Because getters return copies, writing a member means writing the whole structure, for
		/// example with CopyTo or Marshal.StructureToPtr; this class offers getters only.
		/// </summary>
		public WebViewClassData.WebkitReserved24Callback GetWebkitReserved24()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).WebkitReserved24;
		}
		public WebViewClassData.WebkitReserved25Callback GetWebkitReserved25()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).WebkitReserved25;
		}
		public WebViewClassData.WebkitReserved26Callback GetWebkitReserved26()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).WebkitReserved26;
		}
		public WebViewClassData.WebkitReserved27Callback GetWebkitReserved27()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).WebkitReserved27;
		}
		public WebViewClassData.WebkitReserved28Callback GetWebkitReserved28()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).WebkitReserved28;
		}
		public WebViewClassData.WebkitReserved29Callback GetWebkitReserved29()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).WebkitReserved29;
		}
		/// <summary>
		/// This is the last member getter. The Equals overloads below compare addresses, not member
		/// values.
		/// </summary>
		public WebViewClassData.WebkitReserved30Callback GetWebkitReserved30()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException ("Handle is closed or invalid");
			return  Marshal.PtrToStructure<WebViewClassData>(handle).WebkitReserved30;
		}
		/// <summary>
		/// Two handles are equal when they wrap the same address, whatever their ownership. An
		/// owned Copy never equals its source, because Memdup2 returns a new block.
		/// </summary>
		public bool Equals (WebViewClassHandle other)
		{
			if (other == null)
				return false;
			if (ReferenceEquals (this, other))
				return true;
			return handle.Equals (other.handle);
		}
		/// <summary>
		/// The same reference short-circuits to true. Any other object is tried as a
		/// WebViewClassHandle, and a non-handle casts to null and so compares false.
		/// </summary>
		public override bool Equals (object obj)
		{
			if (!ReferenceEquals (this, obj))
				return Equals (obj as WebViewClassHandle);
			return true;
		}
		/// <summary>
		/// Hashes the address to match Equals, so equal handles always hash alike and all
		/// zero-pointer handles collide.
		/// </summary>
		public override int GetHashCode ()
		{
			return handle.GetHashCode ();
		}
	}
	
	/// <summary>
	/// Borrows a pointer it never frees. With ownsHandle false, SafeHandle does not call
	/// ReleaseHandle, so disposing this handle leaves native memory untouched.
	/// </summary>
	public class WebViewClassUnownedHandle : WebViewClassHandle {
		/// <summary>
		/// Built lazily with a zero pointer and reused on later calls; every getter on it throws
		/// because IsInvalid is true.
		/// </summary>
		public static WebViewClassUnownedHandle NullHandle {
			get {
				return nullHandle ?? (nullHandle = new WebViewClassUnownedHandle ());
			}
		}
		static WebViewClassUnownedHandle nullHandle = null;
		internal WebViewClassUnownedHandle () : base (false)
		{
		}
		
		/// <summary>
		/// ptr is not validated; passing zero produces an invalid handle equivalent to NullHandle.
		/// </summary>
		public WebViewClassUnownedHandle (IntPtr ptr) : base (false)
		{
			SetHandle (ptr);
		}
		/// <summary>
		/// Duplicates exactly Marshal.SizeOf&lt;WebViewClassData&gt;() bytes with GLib Memdup2 and
		/// wraps them in an owned handle, which frees them with GLib Free on release. The copy is
		/// shallow, so anything those bytes point to is shared with the source.
		/// </summary>
		public WebViewClassOwnedHandle Copy ()
		{
			var size = Marshal.SizeOf<WebViewClassData>();
			var ptr = GLib.Functions.Memdup2 (handle, (nuint)size);
			return new WebViewClassOwnedHandle (ptr);
		}
		/// <summary>
		/// This is only a guard; it is never reached while ownsHandle is false.
		/// </summary>
		protected override bool ReleaseHandle ()
		{
			throw new System.Exception ("UnownedHandle must not be freed");
		}
	}
	
	/// <summary>
	/// Holds memory obtained through GLib, from Create or from Copy on the unowned type, and frees
	/// it once with GLib Free when disposed or finalised.
	/// </summary>
	public class WebViewClassOwnedHandle : WebViewClassHandle {
		internal WebViewClassOwnedHandle () : base (true)
		{
		}
		
		/// <summary>
		/// Takes ownership of ptr. The block must come from the GLib allocator, since ReleaseHandle
		/// passes it to GLib Free.
		/// </summary>
		public WebViewClassOwnedHandle (IntPtr ptr) : base (true)
		{
			SetHandle (ptr);
		}
		public static WebViewClassOwnedHandle Create ()
		{
			IntPtr ptr = GLib.Functions.Malloc ((nuint) Marshal.SizeOf<WebViewClassData>());
			// fDeleteOld is false because the fresh block holds no previously marshalled data.
			// Asking the marshaller to free old contents would make it act on uninitialised bytes.
			Marshal.StructureToPtr (new WebViewClassData (), ptr, false);
			return new WebViewClassOwnedHandle (ptr);
		}
		
		/// <summary>
		/// ptr must point to at least Marshal.SizeOf&lt;WebViewClassData&gt;() writable bytes, and
		/// its existing contents are overwritten without being released. The struct passes through
		/// managed memory rather than a raw byte copy.
		/// </summary>
		public void CopyTo (IntPtr ptr)
		{
			Marshal.StructureToPtr( Marshal.PtrToStructure<WebViewClassData>(handle), ptr, false);
		}
		/// <summary>
		/// Produces a GLib duplicate wrapped as unowned, so no handle frees it and whoever receives
		/// the pointer decides its lifetime.
		/// </summary>
		public WebViewClassUnownedHandle UnownedCopy ()
		{
			var size = Marshal.SizeOf<WebViewClassData>();
			var ptr = GLib.Functions.Memdup2 (handle, (nuint)size);
			return new WebViewClassUnownedHandle (ptr);
		}
		/// <summary>
		/// Returning true reports success to SafeHandle, which runs this release at most once.
		/// </summary>
		protected override bool ReleaseHandle ()
		{
			GLib.Functions.Free (handle);
			return true;
		}
	}
}
