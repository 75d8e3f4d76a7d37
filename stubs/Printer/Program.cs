// Stand-in for a network receipt printer: listens on 127.0.0.1 (port from the first argument,
// default 9100) and saves each non-empty connection's bytes as one file under the folder given
// second (default .data/printer). Empty connections (availability checks) are ignored.
using System.Net;
using System.Net.Sockets;

var port = args.Length > 0 ? int.Parse(args[0]) : 9100;
var dir = Directory.CreateDirectory(args.Length > 1 ? args[1] : ".data/printer").FullName;
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"printer listening on 127.0.0.1:{port}, saving to {dir}");
var count = Directory.GetFiles(dir, "job-*.bin").Length;
while (true)
{
    using var client = await listener.AcceptTcpClientAsync();
    using var buffer = new MemoryStream();
    await client.GetStream().CopyToAsync(buffer);
    if (buffer.Length == 0) continue;
    var file = Path.Combine(dir, $"job-{++count:D4}.bin");
    await File.WriteAllBytesAsync(file, buffer.ToArray());
    Console.WriteLine($"saved {buffer.Length} bytes to {file}");
}
