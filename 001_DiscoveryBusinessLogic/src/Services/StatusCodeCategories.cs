/*
 * Flags for HTTP status classes, one bit each, so several classes can be combined.
 */
using System;

namespace Discovery.BusinessLogic.Services;

[Flags]
public enum StatusCodeCategories
{
    None = 0,

    Code100 = 1 << 0,
    
    /// <summary>
    /// Each value is a distinct power of two, so Code200 | Code400 equals 2 + 8 = 10.
    /// </summary>
    Code200 = 1 << 1,

    Code300 = 1 << 2,

    Code400 = 1 << 3,

    Code500 = 1 << 4
}
