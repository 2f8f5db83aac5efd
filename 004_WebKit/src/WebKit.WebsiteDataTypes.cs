/*
 * Bit flags naming kinds of website data, unsupported on macOS and Windows; kinds combine with |.
 */
using System;
using System.Runtime.Versioning;

namespace WebKit;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
[Flags]
public enum WebsiteDataTypes : uint
{
    MemoryCache = 1,
    DiskCache = 2,
    OfflineApplicationCache = 4,
    SessionStorage = 8,
    LocalStorage = 16,
    IndexeddbDatabases = 32,
    Cookies = 64,
    DeviceIdHashSalt = 128,
    HstsCache = 256,
    Itp = 512,
    ServiceWorkerRegistrations = 1024,
    DomCache = 2048,
    /// <summary>
    /// All is 4095, the twelve flags 1 through 2048 summed, which is 2^12 - 1.
    /// </summary>
    All = 4095,
}
