/*
 * Implements ICloudFiles on Linux: every member, instance or static, throws the
 * PlatformNotSupportedException that Missing builds, and nothing is ever sent to the OS.
 */
using System;
using System.Collections.Concurrent;
using BrareRio.Core.Auth;
using BrareRio.Core.Api;

namespace BrareRio.Linux.Engine.CloudFiles;

/// <summary>
/// The Linux stand-in for the Cloud Files native layer: Cloud Files does not exist here, so every call throws.
/// </summary>
public sealed class CloudFilesNative : ICloudFiles
{
    public void TransferData(TransferHandle handle, long offset, ReadOnlySpan<byte> data)
    {
        throw Missing();
    }

    /// <summary>
    /// FetchDispatcher answers failed ranges through this call and discards what it throws, so
    /// under this type those answers are lost without an error reaching the dispatcher.
    /// </summary>
    public void FailTransfer(TransferHandle handle, long offset, long length, int ntStatus)
    {
        throw Missing();
    }

    public void ReportProgress(TransferHandle handle, long total, long completed)
    {
        throw Missing();
    }

    public void CompletePlaceholders(TransferHandle handle)
    {
        throw Missing();
    }

    public static void AcknowledgeDelete(TransferHandle handle, int ntStatus)
    {
        throw Missing();
    }

    public static void AcknowledgeRename(TransferHandle handle, int ntStatus)
    {
        throw Missing();
    }

    public static void AcknowledgeDehydrate(TransferHandle handle, int ntStatus)
    {
        throw Missing();
    }

    /// <summary>
    /// A new exception is built for each call, so no exception object is shared between throws.
    /// </summary>
    private static PlatformNotSupportedException Missing() =>
        new("Cloud Files does not exist on Linux");
}
