/*
 * Converts colour points between CIE xy chromaticity and RGB, within a triangle of three fixed xy
 * corners that stands for the lamp's reachable colours. colorFromXY turns an xy point into
 * gamma-encoded RGB channels and scales them down when one channel is above 1. RGBToXY goes the
 * other way from 0–255 channels. When its point lands outside the triangle, isInReachOfLamp
 * detects it, and getClosestPointOnSegment with getDistanceBetweenTwoPoints replace it by the
 * nearest point on the triangle's edges. The two directions use different matrices.
 */
using System;

namespace SELNERIO.Common
{
    /// <summary>
    /// Converts between RGB values and CIE xy colour points for colour lamps.
    /// </summary>
    public class ColorUtil
    {
        /// <summary>
        /// Holds channel values as doubles; colorFromXY fills them roughly in the 0 to 1 range,
        /// with alpha fixed at 1.
        /// </summary>
        public class RgbColor
        {
            public RgbColor(double red, double green, double blue, double alpha)
            {
                this.red = red;
                this.green = green;
                this.blue = blue;
                this.alpha = alpha;
            }

            public double red { get; set; }

            public double green { get; set; }

            public double blue { get; set; }

            public double alpha { get; set; }
        }

        /// <summary>
        /// Red, green and blue corners of the reachable triangle in CIE xy; isInReachOfLamp and the
        /// clamping in RGBToXY both read them.
        /// </summary>
        private static Point hueRed = new Point(.674, .322);
        private static Point hueGreen = new Point(.408, .517);
        
        private static Point hueBlue = new Point(.168, .041);
        
        /// <summary>
        /// Rebuilds XYZ from the xy point at full luminance, maps it to linear RGB, scales down a
        /// dominant channel above 1, applies gamma encoding and scales once more.
        /// </summary>
        public static RgbColor colorFromXY(Point xy)
        {
            var x = xy.x;
            var y = xy.y;

            var red = 0.0;
            var green = 0.0;
            var blue = 0.0;

            var z = 1.0f - x - y;

            var Y = 1f;

            // With Y fixed at 1, X = x/y and Z = (1 - x - y)/y; for x = y = 1/3 all three come out
            // as 1.
            var X = Y / y * x;

            var Z = Y / y * z;

            red = X * 3.2406f - Y * 1.5372f - Z * 0.4986f;
            green = -X * 0.9689f + Y * 1.8758f + Z * 0.0415f;
            blue = X * 0.0557f - Y * 0.2040f + Z * 1.0570f;

            // When one channel is strictly the largest and above 1, all three are divided by it,
            // which keeps their ratios; a tie for largest skips the scaling.
            if (red > blue && red > green && red > 1.0)
            {

                green = green / red;
                blue = blue / red;
                red = 1.0;
            }
            else if (green > blue && green > red && green > 1.0)
            {
                red = red / green;
                blue = blue / green;
                green = 1.0;
            }
            else if (blue > red && blue > green && blue > 1.0)
            {
                red = red / blue;
                green = green / blue;
                blue = 1.0;
            }

            // sRGB gamma encoding: values up to 0.0031308 are scaled linearly by 12.92, larger
            // ones follow the 1/2.4 power curve.
            red = red <= 0.0031308f ? 12.92f * red : (1.0f + 0.055f) * Math.Pow(red, (1.0f / 2.4f)) - 0.055f;
            green = green <= 0.0031308f ? 12.92f * green : (1.0f + 0.055f) * Math.Pow(green, (1.0f / 2.4f)) - 0.055f;
            blue = blue <= 0.0031308f ? 12.92f * blue : (1.0f + 0.055f) * Math.Pow(blue, (1.0f / 2.4f)) - 0.055f;

            if (red > blue && red > green)
            {
                if (red > 1d)
                {
                    green = green / red;
                    blue = blue / red;
                    red = 1.0;
                }
            }
            else if (green > blue && green > red)
            {
                if (green > 1.0)
                {
                    red = red / green;
                    blue = blue / green;
                    green = 1.0;
                }
            }
            else if (blue > red && blue > green)
            {
                if (blue > 1.0)
                {
                    red = red / blue;
                    green = green / blue;
                    blue = 1.0;
                }
            }

            return new RgbColor(red, green, blue, 1.0);
        }

        /// <summary>
        /// Expects channels from 0 to 255 and returns a chromaticity point, moved onto the lamp
        /// triangle when it falls outside.
        /// </summary>
        public static Point RGBToXY(double r, double g, double b)
        {
            var red = r / 255;
            var green = g / 255;
            var blue = b / 255;

            // Inverse sRGB gamma: values above 0.04045 are linearised with the 2.4 power curve,
            // smaller ones are divided by 12.92.
            var fred = (red > .04045) ? Math.Pow(((red + .055) / (1.0 + .055)), 2.4) : (red / 12.92);
            var fgreen = (green > .04045f) ? Math.Pow((green + .055f) / (1.0f + .055f), 2.4f) : (green / 12.92f);
            var fblue = (blue > .04045f) ? Math.Pow((blue + .055f) / (1.0f + .055f), 2.4f) : (blue / 12.92f);

            var X = (fred * .649926f + fgreen * .103455f + fblue * .197109f);
            var Y = (fred * .234327f + fgreen * .743075f + fblue * .022598f);
            var Z = (fred * .0000000f + fgreen * .053077f + fblue * 1.035763f);

            // Dividing by X + Y + Z removes brightness, so only the colour's position remains.
            var pointX = X / (X + Y + Z);
            var pointY = Y / (X + Y + Z);
            var xy = new Point(pointX, pointY);

            // Pure red (255, 0, 0) gives about (0.735, 0.265), which is outside the triangle. The
            // red–green and blue–red projections both clamp to the red corner, so the result is
            // (0.674, 0.322).
            if (isInReachOfLamp(pointX, pointY) == false)
            {
                //Calculate the closest point on the color gamut triangle	
                //and use that as xy value	
                var pAB = getClosestPointOnSegment(hueRed, hueGreen, xy);
                var pAC = getClosestPointOnSegment(hueBlue, hueRed, xy);
                var pBC = getClosestPointOnSegment(hueGreen, hueBlue, xy);

                //Get the distances per point and see which point is closer to our Point.	
                var dAB = getDistanceBetweenTwoPoints(xy, pAB);
                var dAC = getDistanceBetweenTwoPoints(xy, pAC);
                var dBC = getDistanceBetweenTwoPoints(xy, pBC);

                var lowest = dAB;
                var closestPoint = pAB;

                if (dAC < lowest)
                {
                    lowest = dAC;
                    closestPoint = pAC;
                }
                if (dBC < lowest)
                {
                    lowest = dBC;
                    closestPoint = pBC;
                }

                //Change the xy value to a value which is within the reach of the lamp.
                xy.x = closestPoint.x;
                xy.y = closestPoint.y;
            }
            return xy;
        }

        private static double getDistanceBetweenTwoPoints(Point one, Point two)
        {
            var dx = one.x - two.x;
            var dy = one.y - two.y;

            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Projects p onto line AB as t = (AP·AB)/|AB|² and clamps t to 0..1 so the result stays on
        /// the segment; t below 0 gives a, t above 1 gives b.
        /// </summary>
        private static Point getClosestPointOnSegment(Point a, Point b, Point p)
        {
            var AP = new Point(p.x - a.x, p.y - a.y);
            var AB = new Point(b.x - a.x, b.y - a.y);
            var ab2 = AB.x * AB.x + AB.y * AB.y;
            var apAB = AP.x * AB.x + AP.y * AB.y;
            
            var t = apAB / ab2;

            if (t < 0.0)
            {
                t = 0.0;
            }
            else if (t > 1.0)
            {
                t = 1.0;
            }

            return new Point(a.x + AB.x * t, a.y + AB.y * t);
        }

        /// <summary>
        /// Writes the point, relative to the red corner, as s times the red-to-green edge plus t
        /// times the red-to-blue edge. It lies inside, edges included, when s and t are
        /// non-negative and s + t is at most 1.
        /// </summary>
        private static bool isInReachOfLamp(double x, double y)
        {
            //Draw a triangle with the corners of our [lamp].

            var v1 = new Point(hueGreen.x - hueRed.x, hueGreen.y - hueRed.y);
            var v2 = new Point(hueBlue.x - hueRed.x, hueBlue.y - hueRed.y);

            var q = new Point(x - hueRed.x, y - hueRed.y);

            var s = crossProduct(q.x, q.y, v2.x, v2.y) / crossProduct(v1.x, v1.y, v2.x, v2.y);
            var t = crossProduct(v1.x, v1.y, q.x, q.y) / crossProduct(v1.x, v1.y, v2.x, v2.y);

            if ((s >= 0.0) && (t >= 0.0) && (s + t <= 1.0))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Z component of the 2D cross product, x·y2 − y·x2.
        /// </summary>
        private static double crossProduct(double x, double y, double x2, double y2)
        {
            return (x) * y2 - (y) * x2;
        }
    }
}
