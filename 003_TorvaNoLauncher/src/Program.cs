using System;
using Avalonia;

namespace TorvaNo.Launcher;

internal static class Program
{
    // The desktop start; App creates MainWindow once the framework is up.
    [STAThread]
    public static void Main(string[] args) => BuildAvaloniaApp()
        .StartWithClassicDesktopLifetime(args);

    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .LogToTrace();
}
