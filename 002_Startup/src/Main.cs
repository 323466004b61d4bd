// Hands control straight to the startup launcher's run method.
App.Startup.Launcher.RunProgram();
