namespace SolneZo.Tests {
    /// <summary>
    /// The test assembly run as a program: "restart" asks Application to restart it as
    /// administrator, and says so if this process is still running afterwards.
    /// </summary>
    public static class Program {
        public static void Main(string[] args) {
            if (args.FirstOrDefault() != "restart") return;
            Application.RestartAsAdministrator();
            Console.WriteLine("still running");
        }
    }
}
