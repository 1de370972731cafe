// Stand-in for the LED display terminal, not the real host: starts it from the command line,
// e.g. dotnet run --project stubs/TerminalStandIn -- --password 123456 --data /tmp/terminal
using TerminalStandIn;

TerminalOptions options = TerminalOptions.Parse(args);
await using TerminalHost host = await TerminalHost.StartAsync(options, logRequests: true);
Console.WriteLine($"Terminal stand-in {options.Sn}: UDP search {options.BindAddress}:{options.UdpPort}, " +
                  $"gateway https://{options.BindAddress}:{options.HttpsPort}, ws://{options.BindAddress}:{options.WebSocketPort}, " +
                  $"data {options.DataFolder}. Ctrl+C stops.");
await host.WaitForShutdownAsync();
