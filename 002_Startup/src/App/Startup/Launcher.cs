/*
 * Starts the application by handing control straight to Program.main.
 */
namespace App.Startup;

static class Launcher {
  public static void RunProgram() {
    Program.main();
  }
}
