using System;
using Example;
using LBoL.Core;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ShiningExhibitsPlus.Tests;

/// <summary>Each test loads the plug-in through the host, as the example does, and unloads it after.</summary>
public abstract class PluginTest : IDisposable {
    protected readonly Host host = Host.Start(watermark: false);

    protected GameRunController Run => host.Run;

    public void Dispose() => host.Stop();
}
