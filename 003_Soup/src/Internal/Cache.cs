/*
 * Static bindings to the native cache functions. Every call except New and GetGType takes the
 * cache as a raw pointer, and New returns one the same way.
 */
namespace Soup.Internal
{
	using System;
	using System.Runtime.InteropServices;

	[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public class Cache
	{
		[DllImport("Soup", EntryPoint = "soup_cache_get_type")]
		public static extern UIntPtr GetGType();

		[DllImport("Soup", EntryPoint = "soup_cache_clear")]
		public static extern void Clear(IntPtr cache);

		[DllImport("Soup", EntryPoint = "soup_cache_dump")]
		public static extern void Dump(IntPtr cache);

		[DllImport("Soup", EntryPoint = "soup_cache_flush")]
		public static extern void Flush(IntPtr cache);

		[DllImport("Soup", EntryPoint = "soup_cache_get_max_size")]
		public static extern uint GetMaxSize(IntPtr cache);

		[DllImport("Soup", EntryPoint = "soup_cache_load")]
		public static extern void Load(IntPtr cache);

		/// <summary>
		/// The directory may be null, since it travels in a nullable string handle; the cache type
		/// is passed as the Soup.CacheType enum.
		/// </summary>
		[DllImport("Soup", EntryPoint = "soup_cache_new")]
		public static extern IntPtr New(GLib.Internal.NullableUtf8StringHandle cacheDir, Soup.CacheType cacheType);

		/// <summary>
		/// The size is unsigned 32-bit, matching GetMaxSize.
		/// </summary>
		[DllImport("Soup", EntryPoint = "soup_cache_set_max_size")]
		public static extern void SetMaxSize(IntPtr cache, uint maxSize);
	}
}
