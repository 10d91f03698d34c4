// Stand-in for the ELNELOR hospital group's REST API: starts it on the address given with --urls.
DralaNor.Server.ServerApp.Create(args).Run();
