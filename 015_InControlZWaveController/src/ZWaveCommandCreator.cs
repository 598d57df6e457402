namespace InControlZWaveController
{
    using Pridevex.ZWave.Library;
    using Pridevex.ZWave.Library.Basis;
    using Pridevex.ZWave.Library.Configuration; 


    public class ZWaveCommandCreator
    {
    }
}
