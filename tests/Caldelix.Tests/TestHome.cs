using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Caldelix.Tests
{
  /// <summary>
  /// The app keeps its data under MyDocuments, which on Linux is $HOME/Documents (when it exists).
  /// Every test run gets a fresh HOME before any app class is touched.
  /// </summary>
  internal static class TestHome
  {
    public static string Home { get; private set; }

    [ModuleInitializer]
    internal static void Initialize()
    {
      Home = Path.Combine(Path.GetTempPath(), "caldelix-tests-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(Path.Combine(Home, "Documents"));
      Environment.SetEnvironmentVariable("HOME", Home);
    }
  }
}
