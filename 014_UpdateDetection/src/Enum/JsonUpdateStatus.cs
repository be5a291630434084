/*
 * Internal status codes for an update check, valued from zero in declaration order.
 */
using System;

namespace UpdateDetection.Enum
{
    internal enum JsonUpdateStatus
    {
        Success,
        Error,
        NoRefresh,
        RedisError,
        VersionUnExists,
        VersionHigh,
        DependError,
    }
}
