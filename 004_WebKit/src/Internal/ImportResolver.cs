/*
 * Resolves the "WebKit" import name to the platform's native library, loads it once and caches the
 * pointer. Other names return zero so the runtime's default resolution applies.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace WebKit.Internal
	{ 
	internal static class ImportResolver
	{
		public const string Library = "WebKit";

		const string WindowsLibraryName = null;
		const string LinuxLibraryName = "libwebkitgtk-6.0.so.4";
		const string OsxLibraryName = null;

		static IntPtr TargetLibraryPointer = IntPtr.Zero;

		public static IntPtr Resolve(string libraryName, Assembly assembly, DllImportSearchPath? searchPath)
		{
			// Ignore libraries that we're not concerned with
			if (libraryName != Library) {
				// Don't resolve this library ourselves
				return IntPtr.Zero;
			}
			// Later calls return the first loaded pointer without loading again.
			if (TargetLibraryPointer != IntPtr.Zero) {
				return TargetLibraryPointer;
			}
			var osDependentLibraryName = GetOsDependentLibraryName ();
			// If NativeLibrary.Load throws, the cache stays zero and the next call retries.
			TargetLibraryPointer = NativeLibrary.Load (osDependentLibraryName, assembly, searchPath);
			return TargetLibraryPointer;
		}

		static string GetOsDependentLibraryName()
		{
			// Only Linux has a library name, so Windows and OSX throw instead of falling back to
			// default loading.
			if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) throw new Exception("Windows is not supported for library WebKit");
			if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) throw new Exception("OSX is not supported for library WebKit");
			if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux)) return LinuxLibraryName;

			throw new Exception ("Unknown platform");
		}
	}
 }   
