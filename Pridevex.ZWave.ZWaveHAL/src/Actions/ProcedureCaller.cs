/*
 * Delegate types for calling a procedure that returns nothing and takes from zero up to four typed
 * parameters.
 */
using Pridevex.ZWave.Actions;

namespace Pridevex.ZWave.ZWaveHAL.Actions
{
    public delegate void ProcedureCaller();
    public delegate void ProcedureCaller<T0>(T0 p0);
    public delegate void ProcedureCaller<T0, T1>(T0 p0, T1 p1);
    public delegate void ProcedureCaller<T0, T1, T2>(T0 p0, T1 p1, T2 p2);
    public delegate void ProcedureCaller<T0, T1, T2, T3>(T0 p0, T1 p1, T2 p2, T3 p3);
}
