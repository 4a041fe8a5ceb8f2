/*
 * Gives each thread a lazily created Random seeded from an atomically incremented shared counter.
 */
using System;

public static class RandomProvider
{
    [ThreadStatic]
    private static Random rand;
    private static int seed = Environment.TickCount;

    public static Random GetThreadRandom()
    {
        return rand ?? (rand = new Random(System.Threading.Interlocked.Increment(ref seed)));
    }
}
