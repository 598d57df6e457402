/*
 * Generic delegate types for calling a function that takes one to four typed parameters and
 * returns a TResult.
 */
using Pridevex.ZWave.Actions;

namespace Pridevex.ZWave.ZWaveHAL.Actions
{
    public delegate TResult FunctionCaller<TResult, T0>(T0 p0);
    public delegate TResult FunctionCaller<TResult, T0, T1>(T0 p0, T1 p1);
    public delegate TResult FunctionCaller<TResult, T0, T1, T2>(T0 p0, T1 p1, T2 p2);
    public delegate TResult FunctionCaller<TResult, T0, T1, T2, T3>(T0 p0, T1 p1, T2 p2, T3 p3);
}
