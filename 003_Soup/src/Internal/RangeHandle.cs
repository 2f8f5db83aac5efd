namespace Soup.Internal
{
	using System;
	using System.Runtime.InteropServices;

	[StructLayout(LayoutKind.Sequential)]
	public partial struct RangeData
	{
		public long Start;
		public long End;
	}

	/// <summary>
	/// Handle to one byte range (start and end offsets); compared by address.
	/// </summary>
	public abstract class RangeHandle : SafeHandle
	{
		public override sealed bool IsInvalid => handle == IntPtr.Zero;

		protected RangeHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
		{
		}

		public long GetStart() => Marshal.PtrToStructure<RangeData>(handle).Start;

		public long GetEnd() => Marshal.PtrToStructure<RangeData>(handle).End;

		/// <summary>
		/// Writes one field in place; the other is left as it is.
		/// </summary>
		public void SetStart(long value) => Marshal.WriteInt64(handle, (int) Marshal.OffsetOf<RangeData>(nameof(RangeData.Start)), value);

		public void SetEnd(long value) => Marshal.WriteInt64(handle, (int) Marshal.OffsetOf<RangeData>(nameof(RangeData.End)), value);

		public bool Equals(RangeHandle? other) => other is not null && handle.Equals(other.handle);

		public override bool Equals(object? obj) => obj is RangeHandle other && Equals(other);

		public override int GetHashCode() => handle.GetHashCode();
	}

	public class RangeOwnedHandle : RangeHandle
	{
		public RangeOwnedHandle(IntPtr ptr) : base(true)
		{
			SetHandle(ptr);
		}

		/// <summary>
		/// A zeroed structure in fresh GLib memory, freed with the handle.
		/// </summary>
		public static RangeOwnedHandle Create()
		{
			var ptr = GLib.Functions.Malloc((UIntPtr) Marshal.SizeOf<RangeData>());
			Marshal.StructureToPtr<RangeData>(default, ptr, false);
			return new RangeOwnedHandle(ptr);
		}

		protected override bool ReleaseHandle()
		{
			GLib.Functions.Free(handle);
			return true;
		}
	}
}
