// Starts the backend stand-in on http://127.0.0.1:5080 until it is stopped.
var server = await BackendStandIn.StartAsync();
await server.WaitForShutdownAsync();
