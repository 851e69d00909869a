using System.Diagnostics;
using System.Runtime.Versioning;
using System.Security.Principal;
using SolneZo.Domain;

namespace SolneZo;

public static class Application {
    static Application() {
        // Subscribes once, on first use of Application; every process exit or unhandled exception
        // reports -1 to OnQuit, whatever the real exit code.
        ApplicationDomain.Current.OnProcessExit += () => OnQuit?.Invoke(-1);
        ApplicationDomain.Current.OnUnhandledException += (e) => OnQuit?.Invoke(-1);
    }

    public static event Action<int>? OnQuit;

    /// <summary>
    /// OnQuit runs before Environment.Exit, so handlers see the reason; the ProcessExit hook then
    /// raises OnQuit again with -1.
    /// </summary>
    public static void Quit(int reason) {
        OnQuit?.Invoke(reason);
        Environment.Exit(reason);
    }

    // Note: Windows-only due to the WindowsIdentity & WindowsPrincipal impl.
    [SupportedOSPlatform("windows")]
    public static bool IsAdministrator() {
        WindowsIdentity identity = WindowsIdentity.GetCurrent();
        WindowsPrincipal principal = new WindowsPrincipal(identity);
        return principal.IsInRole(WindowsBuiltInRole.Administrator);
    }
    
    /// <summary>
    /// Starts a new elevated copy of the command that started this process, and then quits this
    /// one with 0. When the launch fails or the platform is unsupported, it keeps running.
    /// </summary>
    public static void RestartAsAdministrator() {
        // Through the dotnet host the app's dll stays the first argument; the app's own executable
        // takes only the arguments after it.
        string[] args = Environment.GetCommandLineArgs();
        string[] arguments = Path.GetFileNameWithoutExtension(Environment.ProcessPath) == Path.GetFileNameWithoutExtension(args[0]) ? args[1..] : args;
        if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows)) {
            ProcessStartInfo startInfo = new ProcessStartInfo(Environment.ProcessPath!, arguments) {
                UseShellExecute = true,
                Verb = "runas"
            };

            try {
                Process.Start(startInfo);
            } catch (Exception ex) {
                Console.WriteLine("Error restarting as administrator: " + ex.Message);
                return;
            }
            
        } else if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Linux) ||
            System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.OSX)) {

            ProcessStartInfo startInfo = new ProcessStartInfo("sudo", arguments.Prepend(Environment.ProcessPath!));

            try {
                Process.Start(startInfo);
            } catch (Exception ex) {
                Console.WriteLine("Error restarting as administrator: " + ex.Message);
                return;
            }
            
        } else {
            Console.WriteLine("Restarting as administrator is not supported on this platform.");
            return;
        }
        
        Quit(0);
    }
}
