namespace Soup.Internal
{
	using System;
	using System.Runtime.InteropServices;
	using GLib.Internal;

	public abstract class AuthDomainDigestClassArrayHandle : SafeHandle
	{
		public sealed override bool IsInvalid
		{
			get { return handle == IntPtr.Zero; }
		}

		protected AuthDomainDigestClassArrayHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
		{

		}
	}

	/// <summary>
	/// A view over a native array this code does not free. Elements are copied out on demand.
	/// </summary>
	public class AuthDomainDigestClassArrayUnownedHandle : AuthDomainDigestClassArrayHandle
	{
		private static AuthDomainDigestClassArrayUnownedHandle nullHandle;
		public static AuthDomainDigestClassArrayUnownedHandle NullHandle
		{
			get { return nullHandle ?? (nullHandle = new AuthDomainDigestClassArrayUnownedHandle()); }
		}

		private int length;

		internal AuthDomainDigestClassArrayUnownedHandle() : base(false)
		{

		}

		/// <summary>
		/// Creates a new Safehandle wrapping an unowned AuthDomainDigestClass array
		/// </summary>
		/// <param name="ptr">An unowned pointer to data</param>
		/// <param name="length">Length of the given array</param>
		public AuthDomainDigestClassArrayUnownedHandle(IntPtr ptr, int length) : base(false)
		{
			// Stored, but the conversion methods below use their own length argument.
			this.length = length;
			SetHandle(ptr);
		}

		/// <summary>
		/// Copies all of the array data into a new array of AuthDomainDigestClass. Must not be null.
		/// </summary>
		/// <param name="length">Number of elements in the handle data.</param>
		/// <returns>A new array containing a copy of all data</returns>
		public Soup.AuthDomainDigestClass[] ToArray(int length)
		{
			// Fails only on a zero handle. Length 0 on a valid handle returns an empty array.
			return ToNullableArray(length) ?? throw new InvalidOperationException("Handle is invalid");
		}

		/// <summary>
		/// Copies all of the array data into a new array of AuthDomainDigestClass if you already know its length ahead of time.
		/// May return null.
		/// </summary>
		/// <param name="length">Number of elements in the handle data.</param>
		/// <returns>A new array containing a copy of all data, or null</returns>
		public Soup.AuthDomainDigestClass[] ToNullableArray(int length)
		{
			if(IsInvalid)
				return null;
			// A negative length throws OverflowException here, before any native memory is read.
			Soup.AuthDomainDigestClass[] array = new Soup.AuthDomainDigestClass[length];
			IntPtr dataPtr = handle;
			for(int i = 0; i < length; i++)
			{
				// Copies each element into owned memory, so the managed array outlives the native
				// one.
				AuthDomainDigestClassOwnedHandle dataHandle = new AuthDomainDigestClassUnownedHandle(dataPtr).Copy();
			    array[i] = new Soup.AuthDomainDigestClass(dataHandle);
			    // Advances by the marshalled struct size S. With S = 48, the third element begins
			    // at byte 96.
			    dataPtr += Marshal.SizeOf<AuthDomainDigestClassData>();
			}
			return array;
		}

		protected override bool ReleaseHandle()
		{
			throw new Exception("UnownedHandle must not be freed");
		}
	}

	public class AuthDomainDigestClassArrayOwnedHandle : AuthDomainDigestClassArrayHandle
	{
		private AuthDomainDigestClassArrayOwnedHandle(IntPtr ptr) : base(true)
		{
			SetHandle(ptr);
		}

		/// <summary>
		/// Creates a new safe handle containing an owned copy of the given data.
		/// </summary>
		/// <param name="data">An array of AuthDomainDigestClass values to copy.</param>
		/// <returns>A new owned handle</returns>
		public static unsafe AuthDomainDigestClassArrayOwnedHandle Create(Soup.AuthDomainDigestClass[] data)
		{
			int size = Marshal.SizeOf<AuthDomainDigestClassData>();
			// Overflow of the count times size is checked by GLib. An empty input requests zero
			// bytes and leaves the handle invalid.
			AuthDomainDigestClassData* memArr = (AuthDomainDigestClassData*)GLib.Functions.MallocN((nuint)data.Length, (nuint)size);
			AuthDomainDigestClassData* itePtr = memArr;
			for (int i = 0; i < data.Length; i++)
			{
				// No reference is added, so data[i] must stay alive during this copy. A null input
				// array throws at data.Length before any allocation.
				AuthDomainDigestClassData* arrayPtr = (AuthDomainDigestClassData*)data[i].Handle.DangerousGetHandle();
				Buffer.MemoryCopy(arrayPtr, itePtr, size, size);
				itePtr++;
			}
			return new AuthDomainDigestClassArrayOwnedHandle((IntPtr)memArr);
		}

		protected override bool ReleaseHandle()
		{
			GLib.Functions.Free(handle);
			return true;
		}
	}
}
