/*
 * Times two ways of handling a pair of 1000-element random arrays and prints each elapsed time in
 * seconds. The async version generates both arrays inside workflows run together. The parallel
 * version generates the arrays up front, then sums them in parallel iterations.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using System.Threading.Tasks;

public static partial class Program
{
    public static int[] generujLosowaTablice(int dlugosc)
    {
        var rand = new System.Random();
        // Each element is rand.Next(100), so values fall in 0 to 99; one Random instance serves
        // the whole array.
        return ArrayModule.Initialize(dlugosc, FSharpFunc<int, int>.FromConverter(_ => rand.Next(100)));
    }

    public static FSharpAsync<Unit> programWspolbiezny()
    {
        var builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
        // Because of Delay, the stopwatch starts only when the returned async is run, not when
        // this method is called.
        return builder.Delay(FSharpFunc<Unit, FSharpAsync<Unit>>.FromConverter(_ => {

            var stoper = new Stopwatch();
            stoper.Start();
            var workflow1 = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(FSharpFunc<Unit, FSharpAsync<int[]>>.FromConverter(__ => ExtraTopLevelOperators.DefaultAsyncBuilder.Return(generujLosowaTablice(1000))));
            var workflow2 = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(FSharpFunc<Unit, FSharpAsync<int[]>>.FromConverter(__ => ExtraTopLevelOperators.DefaultAsyncBuilder.Return(generujLosowaTablice(1000))));
            
            // Parallel runs both workflows and Ignore drops the two arrays; the continuation runs
            // once both have finished.
            return builder.Bind(FSharpAsync.Ignore(FSharpAsync.Parallel(ListModule.OfArray(new[]
            {
                workflow1,
                workflow2
                
            }))), FSharpFunc<Unit, FSharpAsync<Unit>>.FromConverter(__ => {
                stoper.Stop();
                ExtraTopLevelOperators.PrintFormatLine(new PrintfFormat<FSharpFunc<double, Unit>, TextWriter, Unit, Unit, double>("Czas wykonania programu współbieżnego: %f sekundy")).Invoke(stoper.Elapsed.TotalSeconds);
                return builder.Zero();
            }));
        }));
    }
    public static void programRownolegly()
    {
        var stoper = new Stopwatch();
        stoper.Start();

        var tablica1 = generujLosowaTablice(1000);
        var tablica2 = generujLosowaTablice(1000);
        
        // Bounds 1 and 3 give two iterations, 1 and 2, since the upper bound is exclusive; each
        // iteration sums both arrays and discards the sums.
        Parallel.For(1,3,_ => 
        {
            int suma1 = 0;
            foreach (int a in tablica1)
            {
                // At most 1000 × 99 = 99000, so the checked addition cannot overflow here.
                suma1 = checked(suma1 + a);
            }
            int suma2 = 0;
            foreach (int b in tablica2)
            {
                suma2 = checked(suma2 + b);
            }


        });
        stoper.Stop();
        // The measured time also covers generating both arrays, not just the parallel loop.
        ExtraTopLevelOperators.PrintFormatLine(new PrintfFormat<FSharpFunc<double, Unit>, TextWriter, Unit, Unit, double>("Czas wykonania programu równoległego: %f sekundy")).Invoke(stoper.Elapsed.TotalSeconds);
    }

}
