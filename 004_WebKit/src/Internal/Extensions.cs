/*
 * Marshals each pointer in the array to a T, in order, and throws if any result comes back null.
 */
namespace WebKit.Internal {
	using System;
	using System.Runtime.InteropServices;

	internal static class Extensions {
		public static T[] MarshalToStructure<T>(this nint[] array) {
			T[] ret = new T[array.Length];
			for (int i = 0; i < array.Length; i++) {
				ret[i] = Marshal.PtrToStructure<T>(array[i]) ?? throw new Exception("Cant marshal IntPtr[] because one element is not marshallable");
			}
			return ret;
		}
	}
}
