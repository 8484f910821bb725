/*
 * Keeps one shared service provider in a static field, set and read through Instance.
 */
using System;

namespace jalvoLor;

public static class DIServiceProvider
{
    private static IServiceProvider? _service_Provider;

    public static IServiceProvider Instance
    {
        // Returns null until the setter has stored a provider.
        get => _service_Provider;
        set => _service_Provider = value ?? throw new ArgumentNullException(nameof(value));
    }
}
