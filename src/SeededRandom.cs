using System;
internal class SeededRandom
{
private int seed;

public SeededRandom(int initialSeed)
{
seed = initialSeed;
}

private int Next()
{
// Integer overflow wraps, so the sequence repeats for a given seed.
seed = seed * 134775813 + 1;
return seed;
}

public int NextInRange(int min, int max)
{
// max must differ from min, or the modulo divides by zero.
return min + Math.Abs(Next() % (max - min));
}
}
