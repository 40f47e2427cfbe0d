// Stand-in for the product's web services (see StandInServer.cs). Start:
//   dotnet run --project stubs/WebServicesStandIn -- http://127.0.0.1:5180
// then point the clients at it with ELTADOR_SERVICES_BASE=http://127.0.0.1:5180/
using WebServicesStandIn;

await using var server = await StandInServer.StartAsync(args.Length > 0 ? args[0] : "http://127.0.0.1:5180");
Console.WriteLine($"Web services stand-in listening on {server.BaseAddress}");
await server.WaitForShutdownAsync();
