// Headless host: a stand-in for the Windows host (Welnovik.App/src/WinUI), which can't run here.
// It starts the app on HeadlessPlatform and offers a plain text interface on stdin/stdout.
// Data (preferences, secure storage, local database) lives under WELNOVIK_HOST_DATA (default .data/host).
using Welnovik.App.Services;
using Welnovik.Host;

var host = new HeadlessPlatform(Environment.GetEnvironmentVariable("WELNOVIK_HOST_DATA") ?? ".data/host");
host.Start();
var ui = new TextUi(host);
ui.Settle();
Console.WriteLine(ui.Print());
Console.WriteLine("verbs: tree | type N text | tap N | pick N item | date N yyyy-MM-dd | toggle N | select N row | answer text|yes|no | open screen-id | wait ms | quit");
while (Console.ReadLine() is { } line)
{
    line = line.Trim();
    if (line is "quit" or "exit") break;
    try { Console.WriteLine(ui.Do(line)); }
    catch (Exception ex) { Console.WriteLine($"! {ex.GetBaseException().GetType().Name}: {ex.GetBaseException().Message}"); }
}
