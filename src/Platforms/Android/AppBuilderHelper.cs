/*
 * Adds an extension on the MAUI app builder that configures Android lifecycle events and hands the
 * builder back for chaining.
 */
using APP_FENROTIA_SignalR.Configurations;
using APP_FENROTIA_SignalR.Model;
using CommunityToolkit.Maui;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.LifecycleEvents;
using Serilog;

namespace APP_FENROTIA_SignalR.Platforms.Android;

public static partial class AppBuilderHelper
{
    /// <summary>
    /// Registers an empty lifecycle-event callback, so no event is handled yet, and returns the
    /// same builder instance.
    /// </summary>
    static MauiAppBuilder HandleXamlTest(this MauiAppBuilder builder)
    {
        builder.ConfigureLifecycleEvents(events =>
        {
        });

        return builder;
    }
}
