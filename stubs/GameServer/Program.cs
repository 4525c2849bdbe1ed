// Stand-in for the game's server: runs the app that ServerApp builds (port from --urls).
ServerApp.Create(args).Run();
