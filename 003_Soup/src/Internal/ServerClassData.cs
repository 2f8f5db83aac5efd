/*
 * Mirrors the server class structure: the parent object class data, then four request callback
 * slots that each take a server and a message pointer, then six pointer-sized padding slots.
 */
namespace Soup.Internal
{
	using System;
	using System.Runtime.InteropServices;

	[StructLayout(LayoutKind.Sequential)]
	public partial struct ServerClassData
	{
		public GObject.Internal.ObjectClassData ParentClass;
		/// <summary>
		/// Delegate fields marshal as function pointers; a null field becomes a null pointer.
		/// </summary>
		public RequestStartedCallback RequestStarted;
		public RequestReadCallback RequestRead;
		public RequestFinishedCallback RequestFinished;
		public RequestAbortedCallback RequestAborted;
		public PaddingInlineArray Padding;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void RequestStartedCallback(IntPtr server, IntPtr msg);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void RequestReadCallback(IntPtr server, IntPtr msg);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void RequestFinishedCallback(IntPtr server, IntPtr msg);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void RequestAbortedCallback(IntPtr server, IntPtr msg);

		/// <summary>
		/// InlineArray repeats _element0 six times, so the padding sits inline in the struct.
		/// </summary>
		[System.Runtime.CompilerServices.InlineArray(6)]
		public struct PaddingInlineArray
		{
			private IntPtr _element0;
		}
	}
}
