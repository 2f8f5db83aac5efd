/*
 * Converts between native arrays of packed HitTestResultClassData structs and managed
 * WebKit.HitTestResultClass arrays. The unowned handle reads elements from memory it never frees.
 * The owned handle copies managed elements into a GLib allocation and frees that allocation with
 * GLib on release.
 */
using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal 
	{ 
	public  class HitTestResultClassArrayUnownedHandle : HitTestResultClassArrayHandle
	{
		static HitTestResultClassArrayUnownedHandle nullHandle;

		public static HitTestResultClassArrayUnownedHandle NullHandle => nullHandle ?? (nullHandle = new HitTestResultClassArrayUnownedHandle ());

		int length;

		internal HitTestResultClassArrayUnownedHandle() : base (false)
		{}

		public HitTestResultClassArrayUnownedHandle(IntPtr ptr, int length) : base (false)
		{
			this.length = length;
			SetHandle (ptr);
		}

		/// <summary>
		/// Works like ToNullableArray, but throws when the pointer is zero instead of returning
		/// null.
		/// </summary>
		public WebKit.HitTestResultClass[] ToArray(int length) => ToNullableArray(length) ?? throw new InvalidOperationException("Handle is invalid");

		public WebKit.HitTestResultClass[] ToNullableArray(int length)
		{
			if (IsInvalid) return null;

			var retval = new WebKit.HitTestResultClass[length];

			var elemPtr = handle;
			for (int i = 0; i < length; i++)
			{
				// Each element is read through an unowned view at its address, and the result
				// array keeps what Copy() returns.
				var elemHandle = new HitTestResultClassUnownedHandle(elemPtr).Copy();
				retval[i] = new global::WebKit.HitTestResultClass(elemHandle);

				// Elements sit back to back, so the pointer advances by one struct size; with a
				// size of 16, element 2 is read at handle + 32.
				elemPtr += Marshal.SizeOf<HitTestResultClassData>();
			}

			return retval;
		}

		/// <summary>
		/// The constructors pass ownsHandle false, so SafeHandle does not call this for unowned
		/// handles.
		/// </summary>
		protected override bool ReleaseHandle() => throw new Exception("UnownedHandle must not be freed");
	}

	public  class HitTestResultClassArrayOwnedHandle : HitTestResultClassArrayHandle
	{
		HitTestResultClassArrayOwnedHandle(IntPtr ptr) : base (true)
		{
			SetHandle (ptr);
		}

		public unsafe static HitTestResultClassArrayOwnedHandle Create(WebKit.HitTestResultClass [] data)
		{
			var elemSize = Marshal.SizeOf<HitTestResultClassData>();
			unsafe  {
				// Allocates data.Length elements of elemSize bytes each, then fills each slot with
				// the struct bytes behind that element's own handle.
				HitTestResultClassData *unsafePtr = (HitTestResultClassData *)GLib.Functions.MallocN((nuint) (nint) data.Length, (nuint) (nint) elemSize);
				HitTestResultClassData *currentElementPtr = unsafePtr;
						for (int i = 0; i < data.Length; i++)
						{
							HitTestResultClassData* currentPtr = (HitTestResultClassData*)data[i].Handle.DangerousGetHandle();
							System.Buffer.MemoryCopy (currentPtr, currentElementPtr, elemSize, elemSize);
							currentElementPtr++;
						}

				return new HitTestResultClassArrayOwnedHandle((IntPtr)unsafePtr);
			}
		}

		protected override bool ReleaseHandle()
		{
			GLib.Functions.Free (handle);
			return true;
		}
	}
 }   
