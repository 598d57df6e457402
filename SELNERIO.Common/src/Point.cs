namespace SELNERIO.Common
{
    /// <summary>
    /// The only constructor takes both coordinates, but both stay settable afterwards.
    /// </summary>
    public class Point
    {
        public Point(double x, double y)
        {
            this.x = x;
            this.y = y;
        }
        public double x { get; set; }
        public double y { get; set; }
    }
}
