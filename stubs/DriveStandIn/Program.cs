// Stand-in for the drive and its sign-in service (not the real servers): start it with
//   dotnet run --project stubs/DriveStandIn -- --urls http://127.0.0.1:5080
// The drive answers at the root, the sign-in issuer under /id.
StandIn.Build(args).Run();
