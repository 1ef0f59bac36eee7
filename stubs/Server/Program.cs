// Starts the stand-in for the vendor's servers (see StandInServer.cs).
StandIn.StandInServer.Create(args).Run();
