namespace Soup.Internal
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// A safe handle around an array of native AuthDomainClass
	/// </summary>
	public abstract class AuthDomainClassArrayHandle : SafeHandle
	{
		/// <summary>
		/// Zero marks the shared NullHandle, and also an owned array created from no elements.
		/// </summary>
		public sealed override bool IsInvalid
		{
			get { return handle == IntPtr.Zero; }
		}

		protected AuthDomainClassArrayHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
		{

		}
	}

	/// <summary>
	/// A safe handle around an unowned array of native AuthDomainClass
	/// </summary>
	public class AuthDomainClassArrayUnownedHandle : AuthDomainClassArrayHandle
	{
		private static AuthDomainClassArrayUnownedHandle nullHandle;
		public static AuthDomainClassArrayUnownedHandle NullHandle
		{
			get { return nullHandle ?? (nullHandle = new AuthDomainClassArrayUnownedHandle()); }
		}

		private int length;

		internal AuthDomainClassArrayUnownedHandle() : base(false)
		{

		}

		/// <summary>
		/// Creates a new Safehandle wrapping an unowned native AuthDomainClass array
		/// </summary>
		/// <param name="ptr">An unowned pointer to data</param>
		/// <param name="length">Length of the given array</param>
		public AuthDomainClassArrayUnownedHandle(IntPtr ptr, int length) : base(false)
		{
			this.length = length;
			SetHandle(ptr);
		}

		/// <summary>
		/// Copies all of the array data into a new array of AuthDomainClass. Must not be null.
		/// </summary>
		/// <param name="length">Number of elements in the handle data.</param>
		/// <returns>A new array containing a copy of all data</returns>
		public Soup.AuthDomainClass[] ToArray(int length)
		{
			// Throws only for a zero handle. A valid handle with length 0 gives an empty array.
			return ToNullableArray(length) ?? throw new InvalidOperationException("Handle is invalid");
		}

		/// <summary>
		/// Copies all of the array data into a new array of AuthDomainClass if you already know its length ahead of time.
		/// May return null.
		/// </summary>
		/// <param name="length">Number of elements in the handle data.</param>
		/// <returns>A new array containing a copy of all data, or null</returns>
		public Soup.AuthDomainClass[] ToNullableArray(int length)
		{
			// Uses the length argument, not the one stored by the constructor. A negative length
			// makes the array allocation throw OverflowException.
			if(IsInvalid)
				return null;
			Soup.AuthDomainClass[] array = new Soup.AuthDomainClass[length];
			IntPtr dataPtr = handle;
			for(int i = 0; i < length; i++)
			{
				// Each element gets its own owned copy, so the result stays valid after the native
				// array goes away.
				AuthDomainClassOwnedHandle dataHandle = new AuthDomainClassUnownedHandle(dataPtr).Copy();
			    array[i] = new Soup.AuthDomainClass(dataHandle);
			    // The stride is the marshalled struct size S, so element i starts at handle + i*S.
			    // For S = 40 and three elements the offsets are 0, 40 and 80.
			    dataPtr += Marshal.SizeOf<AuthDomainClassData>();
			}
			return array;
		}

		protected override bool ReleaseHandle()
		{
			// Unreachable while ownsHandle is false; SafeHandle does not release unowned pointers.
			throw new Exception("UnownedHandle must not be freed");
		}
	}

	/// <summary>
	/// A safe handle around an owned array of native AuthDomainClass
	/// </summary>
	public class AuthDomainClassArrayOwnedHandle : AuthDomainClassArrayHandle
	{
		private AuthDomainClassArrayOwnedHandle(IntPtr ptr) : base(true)
		{
			SetHandle(ptr);
		}

		/// <summary>
		/// Creates a new safe handle containing an owned copy of the given data.
		/// </summary>
		/// <param name="data">An array of AuthDomainClass values to copy.</param>
		/// <returns>A new owned handle</returns>
		public static unsafe AuthDomainClassArrayOwnedHandle Create(Soup.AuthDomainClass[] data)
		{
			int size = Marshal.SizeOf<AuthDomainClassData>();
			// GLib checks the count times size for overflow. Zero elements request zero bytes,
			// GLib returns NULL, and the handle is then invalid.
			AuthDomainClassData* memArr = (AuthDomainClassData*)GLib.Functions.MallocN((nuint)data.Length, (nuint)size);
			AuthDomainClassData* itePtr = memArr;
			for (int i = 0; i < data.Length; i++)
			{
				// DangerousGetHandle takes no reference, so each element must stay alive until its
				// bytes are copied.
				AuthDomainClassData* arrayPtr = (AuthDomainClassData*)data[i].Handle.DangerousGetHandle();
				// A raw copy of one struct's bytes. No field marshalling runs, unlike
				// Marshal.StructureToPtr.
				Buffer.MemoryCopy(arrayPtr, itePtr, size, size);
				itePtr++;
			}
			return new AuthDomainClassArrayOwnedHandle((IntPtr)memArr);
		}

		protected override bool ReleaseHandle()
		{
			// The block came from MallocN, so it goes back through GLib's free.
			GLib.Functions.Free(handle);
			return true;
		}
	}
}
