// Stand-in for the Android host process: starts the app on a data folder (the app's private
// storage), then reads the user's commands from standard input, one a line, and prints the
// screen after each (README lists the commands).
using DralaNor.Host;

if (Environment.GetEnvironmentVariable("DRALANOR_API_URL") == null)
    Environment.SetEnvironmentVariable("DRALANOR_API_URL", "http://127.0.0.1:5080");
var host = AndroidHost.Start(Environment.GetEnvironmentVariable("DRALANOR_DATA_DIR") ?? ".dralanor-data");
Console.WriteLine(host.Screen());
string line;
while ((line = Console.ReadLine()?.Trim()) != null && line != "quit")
{
    if (line.Length == 0 || line.StartsWith('#'))
        continue;
    if (Console.IsInputRedirected)
        Console.WriteLine("> " + line);
    Console.WriteLine(host.Run(line));
}
