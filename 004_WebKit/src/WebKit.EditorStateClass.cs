namespace WebKit;

using System;
using System.Runtime.Versioning;

/// <summary>
/// ### A small object that contains the state of the context
/// 
/// A small object that contains the state of the context.
/// It is used to know if editor actions, like
/// #webkit_editor_state_is_undo_available() or #webkit_editor_state_is_cut_available(),
/// are available and as a notification mechanism so the value of these actions
/// is only updated when the editor state changes. See #WebKitWebView::editor-state-changed
/// signal for more details. Instances of WebKitEditorState should not be created directly.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public sealed class EditorStateClass
{
	/// <summary>
	/// Equality and hashing both go through this handle, so two wrappers over the same handle
	/// compare equal.
	/// </summary>
	public Internal.EditorStateClassOwnedHandle Handle { get; }

	public EditorStateClass(Internal.EditorStateClassOwnedHandle handle)
	{
		this.Handle = handle;
	}
	/// <summary>
	/// This allocates a fresh native struct through Create instead of wrapping an existing one.
	/// </summary>
	public EditorStateClass() : this(Internal.EditorStateClassOwnedHandle.Create()) { }

	/// <summary>
	/// Checks whether the given <see cref="EditorStateClass"/> referes to the same underlying object as this.
	/// </summary>
	/// <param name="other">The other <see cref="EditorStateClass"/> to compare with.</param>
	/// <returns>Whether the instances are the same.</returns>
	public bool Equals(EditorStateClass? other)
	{
		// A null argument is never equal. After the reference check, equality falls back to the
		// handle, so GetHashCode must keep using Handle to stay consistent with Equals.
		if(other is null) return false;
		if(ReferenceEquals(this, other)) return true;
		return Handle.Equals(other.Handle);
	}

	/// <summary>
	/// Checks whether the given <see cref="object"/> referes to the same underlying object as this.
	/// </summary>
	/// <param name="obj">The other <see cref="object"/> to compare with.</param>
	/// <returns>Whether the instances are the same.</returns>
	public override bool Equals(object? obj)
	{
		if(ReferenceEquals(this, obj)) return true;
		return obj is EditorStateClass other && Equals(other);
	}

	/// <summary>
	/// Returns combined hashcode of underlying object.
	/// </summary>
	/// <returns>Hashcode of underlying Handle.</returns>
	public override int GetHashCode() => Handle.GetHashCode();
}
