/*
 * Collects the string names of WebKit editing commands and the version numbers of the bound
 * library as compile-time constants.
 */
using System.Runtime.Versioning;

namespace WebKit;

public class Constants
{
    /// <summary>
    /// Each value is the command name spelled exactly as the text after the prefix, for instance
    /// EDITING_COMMAND_SELECT_ALL holds "SelectAll". Because these are const, the values are copied
    /// into calling assemblies at compile time.
    /// </summary>
    [UnsupportedOSPlatform("OSX")]
    [UnsupportedOSPlatform("Windows")]
    public const string EDITING_COMMAND_COPY = "Copy";
    [UnsupportedOSPlatform("OSX")]
    [UnsupportedOSPlatform("Windows")]
    public const string EDITING_COMMAND_CREATE_LINK = "CreateLink";
    [UnsupportedOSPlatform("OSX")]
    [UnsupportedOSPlatform("Windows")]
    public const string EDITING_COMMAND_CUT = "Cut";
    [UnsupportedOSPlatform("OSX")]
    [UnsupportedOSPlatform("Windows")]
    public const string EDITING_COMMAND_INSERT_IMAGE = "InsertImage";
    [UnsupportedOSPlatform("OSX")]
    [UnsupportedOSPlatform("Windows")]
    public const string EDITING_COMMAND_PASTE = "Paste";
    [UnsupportedOSPlatform("OSX")]
    [UnsupportedOSPlatform("Windows")]
    public const string EDITING_COMMAND_PASTE_AS_PLAIN_TEXT = "PasteAsPlainText";
    [UnsupportedOSPlatform("OSX")]
    [UnsupportedOSPlatform("Windows")]
    public const string EDITING_COMMAND_REDO = "Redo";
    [UnsupportedOSPlatform("OSX")]
    [UnsupportedOSPlatform("Windows")]
    public const string EDITING_COMMAND_SELECT_ALL = "SelectAll";
    [UnsupportedOSPlatform("OSX")]
    [UnsupportedOSPlatform("Windows")]
    public const string EDITING_COMMAND_UNDO = "Undo";
    /// <summary>
    /// Read together, the three numbers give 2.52.4 (major 2, minor 52, micro 4). The Version
    /// attributes on members elsewhere, from 2.8 up to 2.52, stay within this level.
    /// </summary>
    [UnsupportedOSPlatform("OSX")]
    [UnsupportedOSPlatform("Windows")]
    public const int MAJOR_VERSION = 2;
    [UnsupportedOSPlatform("OSX")]
    [UnsupportedOSPlatform("Windows")]
    public const int MICRO_VERSION = 4;
    [UnsupportedOSPlatform("OSX")]
    [UnsupportedOSPlatform("Windows")]
    public const int MINOR_VERSION = 52;
}
