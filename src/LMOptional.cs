using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace jalvoLor;

/// <summary>
/// Represents an optional value with associated error messages.
/// </summary>
/// <typeparam name="T">The type of the optional value.</typeparam>
[DebuggerDisplay("{GetDebuggerDisplay(),nq}")]
public struct LMOptional<T>
{
    private readonly T _value;

    public bool HasValue { get; }

    public List<string> Messages { get; private set; }

    /// <summary>
    /// Gets the value of the Optional object.
    /// </summary>
    /// <value>
    /// The value of the Optional object.
    /// </value>
    /// <exception cref="System.InvalidOperationException">
    /// Throws an exception if the Optional object does not have a value.
    /// </exception>
    public T Value
    {
        get
        {
            if (!HasValue)
            {
                throw new InvalidOperationException($"No value. Messages: {string.Join(", ", Messages)}");
            }
            return _value;
        }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="LMOptional{T}"/> struct with the specified value.
    /// </summary>
    /// <param name="value">The value to be assigned to the optional.</param>
    public LMOptional(T value)
    {
        _value = value;
        HasValue = true;
        // An empty list rather than null, so joining and counting messages work on values.
        Messages = [];
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="LMOptional{T}"/> struct with the specified error messages.
    /// </summary>
    /// <param name="messages">The error messages to be associated with the optional.</param>
    public LMOptional(List<string> messages)
    {
        _value = default;
        HasValue = false;
        // The list is stored, not copied, so later changes by the caller show here. An empty list
        // gives neither a value nor messages.
        Messages = messages;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="LMOptional{T}"/> struct with the specified error message.
    /// </summary>
    /// <param name="message">The error message to be associated with the optional.</param>
    public LMOptional(string message)
    {
        _value = default;
        HasValue = false;
        this.Messages = [message];
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="LMOptional{T}"/> struct with the specified value and error message.
    /// </summary>
    /// <param name="value">The value to be assigned to the optional.</param>
    /// <param name="message">The error message to be associated with the optional.</param>
    public LMOptional(T value, string message)
    {
        _value = value;
        // Messages may be non-empty while a value is present, and Value still returns it.
        HasValue = true;
        this.Messages = [message];
    }

    /// <summary>
    /// Gets the debugger display string for the LMOptional.
    /// </summary>
    /// <returns>
    /// A string that represents the debugger display for the LMOptional.
    /// </returns>
    private string GetDebuggerDisplay()
    {
        return ToString();
    }

    /// <summary>
    /// Joins the messages in the LMOptional object into a single string.
    /// </summary>
    /// <returns>
    /// A string containing the joined messages.
    /// </returns>
    public string JoinedMessages()
    {
        return string.Join(", ", Messages);
    }

    /// <summary>
    /// Returns a string representation of this instance.
    /// </summary>
    /// <returns>
    /// A string representation of this instance.
    /// </returns>
    public override string ToString()
    {
        // A default struct leaves Messages null and HasValue false, so null is checked before
        // counting.
        if (Messages is not null and { Count: > 0 })
        {
            // The stored value is printed even when absent, so LMOptional<int>("bad") shows
            // "<Int32>: Value=0, Messages=bad".
            return $"<{typeof(T).Name}>: Value={_value}, Messages={string.Join(", ", Messages)}";
        }
        return $"<{typeof(T).Name}>: Value={_value}";
    }

    /// <summary>
    /// Implicitly converts a value of type T to an LMOptional object.
    /// </summary>
    /// <param name="value">The value to be converted.</param>
    public static implicit operator LMOptional<T>(T value)
    {
        // Inside the generic type this binds to the value constructor, so a string converts to a
        // value. By contrast, new LMOptional<string>("x") picks the message constructor and has no
        // value.
        return new LMOptional<T>(value);
    }

    /// <summary>
    /// Implicitly converts a List of strings to an LMOptional object.
    /// </summary>
    /// <param name="errors">The list of strings to be converted.</param>
    public static implicit operator LMOptional<T>(List<string> errors)
    {
        return new LMOptional<T>(errors);
    }
}
