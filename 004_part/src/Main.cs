/*
 * Runs programWspolbiezny as an F# async until it finishes, then calls programRownolegly.
 */
using Microsoft.FSharp.Control;

FSharpAsync.RunSynchronously(Program.programWspolbiezny(), null, null);
Program.programRownolegly();
