using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;


namespace Soup.Internal  {

	/// <summary>
	/// The <see cref="AuthDigest"/> subclass handles HTTP "Digest" authentication.
	/// </summary>
	/// <remarks>
	/// The <see cref="AuthDigest"/> subclass handles HTTP "Digest" authentication.
	/// </remarks>
	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	[SuppressMessage("Microsoft.Style", "IDE1006:Naming rule violation", Justification="Stop complaining..")]
	public class AuthDigest
	{
		/// <summary>
		/// GType of the HTTP Digest auth subclass, pointer-sized like every GType, used for type
		/// checks and as the type argument to Auth.New.
		/// </summary>
		[DllImport("Soup", EntryPoint="soup_auth_digest_get_type")]
		public static extern UIntPtr GetGType();
	}
}
