/*
 * Mirrors the server message class structure, which holds only its parent object class data.
 */
namespace Soup.Internal
{
	using System;
	using System.Runtime.InteropServices;

	[StructLayout(LayoutKind.Sequential)]
	public partial struct ServerMessageClassData
	{
		public GObject.Internal.ObjectClassData ParentClass;
	}
}
