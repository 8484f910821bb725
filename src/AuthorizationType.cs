using System.ComponentModel;

namespace jalvoLor;

/// <summary>
/// Defines the type of authorization for user access to the application.
/// </summary>
public enum AuthorizationType
{
    /// <summary>
    /// Invalid or unset authorization type.
    /// </summary>
    [Description(@"Invalid")]
    Invalid = 0,

    /// <summary>
    /// Key-based authorization mode.
    /// </summary>
    [Description(@"Key-Based")]
    KeyBased = 1,

    /// <summary>
    /// User-based authorization mode.
    /// </summary>
    [Description(@"User-Based")]
    UserBased = 2
}
