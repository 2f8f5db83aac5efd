using System;

namespace Soup.Internal;

/// <summary>
/// Tells GObject which wrapper class stands for each bound GType, so that a pointer is wrapped
/// as its own most derived bound class and not as the type a signature names.
/// </summary>
internal static class TypeRegistration
{
    internal static void RegisterTypes()
    {
        Register<Soup.Auth>();
        Register<Soup.AuthDomain>();
        Register<Soup.AuthDomainDigest>();
        Register<Soup.AuthManager>();
        Register<Soup.AuthNTLM>();
        Register<Soup.AuthNegotiate>();
        Register<Soup.Cache>();
        Register<Soup.ContentDecoder>();
        Register<Soup.ContentSniffer>();
        Register<Soup.Cookie>();
        Register<Soup.CookieJar>();
        Register<Soup.CookieJarDB>();
        Register<Soup.CookieJarText>();
        Register<Soup.Message>();
        Register<Soup.MessageBody>();
        Register<Soup.MessageHeaders>();
        Register<Soup.MultipartInputStream>();
        Register<Soup.Server>();
        Register<Soup.ServerMessage>();
        Register<Soup.WebsocketConnection>();
    }

    private static void Register<T>() where T : GObject.InstanceFactory, GObject.GTypeProvider
    {
        try
        {
            GObject.Internal.DynamicInstanceFactory.Register(T.GetGType(), T.Create);
        }
        catch (Exception e)
        {
            // A type the installed libsoup lacks is skipped; only wrapping it falls back.
            System.Diagnostics.Debug.WriteLine($"Could not register type {typeof(T).Name}: {e.Message}");
        }
    }
}
