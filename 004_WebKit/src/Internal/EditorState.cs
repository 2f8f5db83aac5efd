/*
 * Binds native WebKit editor-state queries through P/Invoke, each reading a value from a raw
 * editor-state pointer, and wraps the EditorStateClassData class struct in SafeHandles. Unowned
 * wrappers borrow native memory and throw if asked to free it. Owned wrappers keep GLib-allocated
 * copies and free them with GLib Free. Copy and UnownedCopy cross between the two by duplicating
 * the struct bytes. The array wrappers move runs of class structs between native memory and
 * managed EditorStateClass objects through per-element copies.
 */
namespace WebKit.Internal {
	using System;
	using System.Runtime.InteropServices;
	using System.Runtime.Versioning;

	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	public class EditorState {
		[DllImport("WebKit", EntryPoint = "webkit_editor_state_get_type")]
		public static extern nuint GetGType();

		/// <summary>
		/// Returns the typing attributes as a raw uint, with no enum conversion at this level.
		/// </summary>
		[DllImport("WebKit", EntryPoint = "webkit_editor_state_get_typing_attributes")]
		[Version("2.10")]
		public static extern uint GetTypingAttributes(nint editorState);

		/// <summary>
		/// This and the following availability queries each return a plain bool read from the given
		/// editor state.
		/// </summary>
		[DllImport("WebKit", EntryPoint = "webkit_editor_state_is_copy_available")]
		[Version("2.20")]
		public static extern bool IsCopyAvailable(nint editorState);

		[DllImport("WebKit", EntryPoint = "webkit_editor_state_is_cut_available")]
		[Version("2.20")]
		public static extern bool IsCutAvailable(nint editorState);

		[DllImport("WebKit", EntryPoint = "webkit_editor_state_is_paste_available")]
		[Version("2.20")]
		public static extern bool IsPasteAvailable(nint editorState);

		[DllImport("WebKit", EntryPoint = "webkit_editor_state_is_redo_available")]
		[Version("2.20")]
		public static extern bool IsRedoAvailable(nint editorState);

		[DllImport("WebKit", EntryPoint = "webkit_editor_state_is_undo_available")]
		[Version("2.20")]
		public static extern bool IsUndoAvailable(nint editorState);
	}

	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	public class EditorStateClass { }

	#region Owned

	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	public abstract class EditorStateClassHandle : SafeHandle {
		public sealed override bool IsInvalid =>
			handle == IntPtr.Zero;

		protected EditorStateClassHandle(bool ownsHandle)
			: base(IntPtr.Zero, ownsHandle) { }

		/// <summary>
		/// Throws before reading if the handle is closed or zero; otherwise it marshals the full
		/// EditorStateClassData and returns only its ParentClass by value.
		/// </summary>
		public GObject.Internal.ObjectClassData GetParentClass() {
			if (IsClosed || IsInvalid) {
				throw new InvalidOperationException("Handle is closed or invalid");
			}
			return Marshal.PtrToStructure<EditorStateClassData>(this.handle).ParentClass;
		}

		#region Equality

		/// <summary>
		/// Wrappers around the same address are equal; null is never equal, and the same instance
		/// short-circuits to true.
		/// </summary>
		public bool Equals(EditorStateClassHandle? other) {
			if (other is null) {
				return false;
			}
			if (ReferenceEquals(this, other)) {
				return true;
			}
			return this.handle.Equals(other.handle);
		}

		/// <summary>
		/// Only EditorStateClassHandle instances can be equal; any other object compares unequal.
		/// </summary>
		public override bool Equals(object? obj) {
			if (ReferenceEquals(this, obj)) {
				return true;
			}
			return obj is EditorStateClassHandle other && Equals(other);
		}

		public override int GetHashCode() {
			return this.handle.GetHashCode();
		}

		#endregion
	}

	public class EditorStateClassUnownedHandle : EditorStateClassHandle {
		/// <summary>
		/// Built lazily for NullHandle and reused afterwards; it never receives a pointer, so it
		/// stays at zero.
		/// </summary>
		private static EditorStateClassUnownedHandle nullHandle;

		public static new EditorStateClassUnownedHandle NullHandle
			=> nullHandle ??= new();

		internal EditorStateClassUnownedHandle()
			: base(false) { }

		public EditorStateClassUnownedHandle(nint ptr)
			: base(false) {
			SetHandle(ptr);
		}

		/// <summary>
		/// Duplicates Marshal.SizeOf bytes with Memdup2; the returned owned handle frees that
		/// duplicate and leaves this memory alone.
		/// </summary>
		public EditorStateClassOwnedHandle Copy() {
			int size = Marshal.SizeOf<EditorStateClassData>();
			return new(GLib.Functions.Memdup2(this.handle, (nuint) size));
		}

		/// <summary>
		/// Disposal skips this because ownsHandle is false; the throw only guards against an
		/// explicit free of borrowed memory.
		/// </summary>
		protected override bool ReleaseHandle() {
			throw new Exception("UnownedHandle must not be freed");
		}
	}

	public class EditorStateClassOwnedHandle : EditorStateClassHandle {
		internal EditorStateClassOwnedHandle()
			: base(true) { }

		public EditorStateClassOwnedHandle(nint ptr)
			: base(true) {
			SetHandle(ptr);
		}

		/// <summary>
		/// Marshals a default struct into newly Malloc'd memory of the marshaled size; there is no
		/// old content to delete, hence false.
		/// </summary>
		public static EditorStateClassOwnedHandle Create() {
			var data = new EditorStateClassData();
			var ptr = GLib.Functions.Malloc((nuint) Marshal.SizeOf(data));
			Marshal.StructureToPtr(data, ptr, false);
			return new(ptr);
		}

		/// <summary>
		/// The destination must hold Marshal.SizeOf bytes; existing data there is overwritten
		/// without being freed first.
		/// </summary>
		public void CopyTo(nint ptr) {
			var data = Marshal.PtrToStructure<EditorStateClassData>(this.handle);
			Marshal.StructureToPtr(data, ptr, false);
		}

		/// <summary>
		/// Gives a fresh duplicate to an unowned handle, so that handle's disposal never frees it.
		/// </summary>
		public EditorStateClassUnownedHandle UnownedCopy() {
			int size = Marshal.SizeOf<EditorStateClassData>();
			return new(GLib.Functions.Memdup2(this.handle, (nuint) size));
		}

		protected override bool ReleaseHandle() {
			GLib.Functions.Free(this.handle);
			return true;
		}
	}

	#endregion

	#region Array

	public abstract class EditorStateClassArrayHandle : SafeHandle {
		public sealed override bool IsInvalid =>
			handle == IntPtr.Zero;

		protected EditorStateClassArrayHandle(bool ownsHandle)
			: base(IntPtr.Zero, ownsHandle) { }
	}

	public class EditorStateClassArrayUnownedHandle : EditorStateClassArrayHandle {
		private static EditorStateClassArrayUnownedHandle nullHandle;

		private int length;

		public static new EditorStateClassArrayUnownedHandle NullHandle
			=> nullHandle ??= new();

		internal EditorStateClassArrayUnownedHandle()
			: base(false) { }

		public EditorStateClassArrayUnownedHandle(nint ptr, int length)
			: base(false) {
			this.length = length;
			SetHandle(ptr);
		}

		public WebKit.EditorStateClass[] ToArray(int length)
			=> ToNullableArray(length) ?? throw new InvalidOperationException("Handle is invalid");

		/// <summary>
		/// A zero pointer gives null. Otherwise the loop copies length structs, stepping
		/// Marshal.SizeOf bytes each time: with size S, index 2 is read at handle+2S. Each copy is
		/// owned by its EditorStateClass, independent of the native run.
		/// </summary>
		public WebKit.EditorStateClass[]? ToNullableArray(int length) {
			if (IsInvalid) {
				return null;
			}

			var array = new WebKit.EditorStateClass[length];
			nint item = this.handle;
			for (var i = 0; i < length; i++) {
				var ownedItem = new EditorStateClassUnownedHandle(item).Copy();
				array[i] = new WebKit.EditorStateClass(ownedItem);
				item += Marshal.SizeOf<EditorStateClassData>();
			}
			return array;
		}

		protected override bool ReleaseHandle() {
			throw new Exception("UnownedHandle must not be freed");
		}
	}

	public class EditorStateClassArrayOwnedHandle : EditorStateClassArrayHandle {
		private EditorStateClassArrayOwnedHandle(nint ptr)
			: base(true) {
			SetHandle(ptr);
		}

		/// <summary>
		/// Allocates data.Length struct slots in one MallocN block and byte-copies each item's
		/// struct into the next slot in turn.
		/// </summary>
		public static unsafe EditorStateClassArrayOwnedHandle Create(WebKit.EditorStateClass[] data) {
			int itemSize = Marshal.SizeOf<EditorStateClassData>();
			var array = (EditorStateClassData*) GLib.Functions.MallocN((nuint) data.Length, (nuint) itemSize);
			var itemPtr = array;

			for (var i = 0; i < data.Length; i++) {
				var item = (EditorStateClassData*) data[i].Handle.DangerousGetHandle();
				System.Buffer.MemoryCopy(item, itemPtr, itemSize, itemSize);
				itemPtr++;
			}
			return new((nint) array);
		}

		/// <summary>
		/// Releases the whole MallocN block in one GLib Free.
		/// </summary>
		protected override bool ReleaseHandle() {
			GLib.Functions.Free(this.handle);
			return true;
		}
	}

	#endregion
}
