/*
 * Turns the exception a transfer failed with into the status code the transfer is answered with.
 * The switch takes the first pattern that matches, so each specific case sits above the general
 * one it would otherwise fall into. For example, a cancellation wrapping a TimeoutException gives
 * RequestTimeout rather than RequestAborted. An HTTP error marked as name resolution or connection
 * failure gives NetworkUnavailable even if its status is Forbidden. A null exception, or any type
 * not listed, gives Unsuccessful.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using BrareRio.Core.Api;
using BrareRio.Core.Auth;

namespace BrareRio.Linux.Engine.CloudFiles;

/// <summary>The status codes a transfer is answered with, and which of them a failure stands for.</summary>
public static class CloudFileStatus
{
    /// <summary>
    /// Only this constant is zero; every failure constant below is negative.
    /// </summary>
    public const int Success = 0;
    /// <summary>
    /// Answered for a ContentChangedException.
    /// </summary>
    public const int NotInSync = -1073688824;
    public const int InvalidRequest = -1073688821;
    public const int AuthenticationFailed = -1073688817;
    public const int InsufficientResources = -1073688816;
    public const int NetworkUnavailable = -1073688815;
    public const int Unsuccessful = -1073688814;
    public const int RequestAborted = -1073688810;
    public const int AccessDenied = -1073688808;
    public const int ProviderTerminated = -1073688803;
    /// <summary>
    /// Reached both from a TimeoutException and from a cancellation whose inner exception is a
    /// TimeoutException.
    /// </summary>
    public const int RequestTimeout = -1073688801;

    /// <summary>The status a failed transfer is answered with for this exception.</summary>
    /// <param name="exception">What the transfer failed with.</param>
    public static int Of(Exception? exception) => exception switch
    {
        null => Unsuccessful,
        OperationCanceledException { InnerException: TimeoutException } => RequestTimeout,
        OperationCanceledException => RequestAborted,
        SignedOutException => AuthenticationFailed,
        ContentChangedException => NotInSync,
        AccountStateException { State: "grace_download_expired" } => AccessDenied,
        AccountStateException => InsufficientResources,
        TimeoutException => RequestTimeout,
        HttpRequestException { HttpRequestError: HttpRequestError.NameResolutionError or HttpRequestError.ConnectionError } => NetworkUnavailable,
        HttpRequestException { StatusCode: HttpStatusCode.Forbidden } => AccessDenied,
        HttpRequestException => NetworkUnavailable,
        HttpIOException => NetworkUnavailable,
        IOException => InsufficientResources,
        _ => Unsuccessful,
    };
}
