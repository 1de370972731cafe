// Stand-in for the cloud services, not the real hosts: starts it from the command line,
// e.g. dotnet run --project stubs/CloudStandIn -- --port 16680 --data /tmp/cloud
using CloudStandIn;

CloudOptions options = CloudOptions.Parse(args);
await using CloudHost host = await CloudHost.StartAsync(options, logRequests: true);
Console.WriteLine($"Cloud stand-in on http://{options.BindAddress}:{options.Port}" +
                  (options.HttpsPort == 0 ? "" : $" and https://{options.BindAddress}:{options.HttpsPort}") + $", data {options.DataFolder}. Ctrl+C stops.");
await host.WaitForShutdownAsync();
