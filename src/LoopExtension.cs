using System;
using System.Collections.Generic;

public static class LoopExtension
{
    /// <summary>
    /// Runs the action on each element of the sequence, in order.
    /// </summary>
    public static void Loop<T>( this IEnumerable<T> source, Action<T> action )
    {
        foreach ( var element in source ) action( element );
    }
}
