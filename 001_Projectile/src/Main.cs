// Starts the projectile simulation by handing control to its runner.
Projectile.SimulationRunner.Run();
