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
    /// Starts a new elevated copy and then always quits this one with 0, even when the launch
    /// failed or the platform is unsupported.
    /// </summary>
    public static void RestartAsAdministrator() {
        if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows)) {
            ProcessStartInfo startInfo = new ProcessStartInfo {
                FileName = Process.GetCurrentProcess().ProcessName,
                UseShellExecute = true,
                Verb = "runas"
            };

            try {
                Process.Start(startInfo);
            } catch (Exception ex) {
                Console.WriteLine("Error restarting as administrator: " + ex.Message);
            }
            
        } else if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Linux) ||
            System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.OSX)) {

            ProcessStartInfo startInfo = new ProcessStartInfo {
                FileName = "sudo",
                Arguments = Environment.GetCommandLineArgs()[0]
            };

            try {
                Process.Start(startInfo);
            } catch (Exception ex) {
                Console.WriteLine("Error restarting as administrator: " + ex.Message);
            }
            
        } else {
            Console.WriteLine("Restarting as administrator is not supported on this platform.");
        }
        
        Quit(0);
    }
}
