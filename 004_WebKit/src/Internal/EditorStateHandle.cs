/*
 * Wraps a native EditorState pointer in the shared GObject object handle.
 */
namespace WebKit.Internal {
	using System;

	public class EditorStateHandle : GObject.Internal.ObjectHandle {
		public EditorStateHandle(nint handle) : base(handle) { }
	}
}
