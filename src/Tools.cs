/*
 * Shapes a normalized stick value. CenterDeadzone removes a central band and stretches the rest,
 * and Gamma bends the curve while keeping the sign. The two-argument overloads assume a center of
 * 0 and a maximum of 1.
 */
using System;

namespace vJoySteering
{
    class Tools
    {
        static public double Gamma(double value, double gamma)
        {
            return Gamma(value, gamma, 0.0, 1.0);
        }

        static public double Gamma(double value, double gamma, double centerValue, double maxValue)
        {
            // Maps value onto -1..1 around the center. Results beyond ±0.99 snap to ±1, so
            // near-full deflection reaches the end.
            double rangedValue = (value - centerValue) / (maxValue - centerValue);
            if (rangedValue < -0.99) rangedValue = -1.0;
            if (rangedValue > 0.99) rangedValue = 1.0;
            double gammaValue;
            // Values within 0.0001 of center return exactly center, whatever the gamma. Otherwise
            // the power is applied to the magnitude and the sign is restored, so -0.5 with gamma 2
            // gives -0.25.
            if (rangedValue > -0.0001 && rangedValue < 0.0001)
            {
                gammaValue = 0.0;
            }
            else
            {
                if (rangedValue < 0.0)
                {
                    gammaValue = -Math.Pow(-rangedValue, gamma);
                }
                else
                {
                    gammaValue = Math.Pow(rangedValue, gamma);
                }
                if (gammaValue < -0.99) gammaValue = -1.0;
                if (gammaValue > 0.99) gammaValue = 1.0;
            }
            return centerValue + (gammaValue * (maxValue - centerValue));
        }

        static public double CenterDeadzone(double value, double deadzone)
        {
            return CenterDeadzone(value, deadzone, 0.0, 1.0);
        }

        static public double CenterDeadzone(double value, double deadzone, double centerValue, double maxValue)
        {
            double minValue = centerValue - maxValue;

            // allowedArea is the deadzone's half-width. With center 0, max 1 and deadzone 0.1 it
            // is 0.1, so inputs strictly between -0.1 and 0.1 return 0.
            double allowedArea = (maxValue - centerValue) * deadzone;

            if (value > centerValue - allowedArea && value < centerValue + allowedArea) return centerValue;
            if (value > maxValue - allowedArea)
            {
                return maxValue;
            }
            else if (value < (minValue + allowedArea))
            {
                return minValue;
            }
            else
            {
                // Stretches the remaining range to keep the result continuous. With allowedArea
                // 0.1, rescale is 1/0.8 = 1.25, so 0.1 maps to 0, 0.5 to 0.5 and 0.9 to 1.0.
                double rescale = (maxValue - centerValue) / ((maxValue - centerValue) - (allowedArea * 2.0));
                if (value >= (centerValue + allowedArea))
                {
                    return (value - allowedArea) * rescale;
                }
                else if (value <= (centerValue - allowedArea))
                {
                    return (value + allowedArea) * rescale;
                }
                else
                {
                    return value;
                }
            }
        }
    }
}
