// Passes the command-line arguments to main and returns its result as the exit code.
return Program.main(args);
