/*
 * Computes the sample standard deviation of a sequence of floats, dividing the squared deviations
 * by count minus one; for example {1, 3} gives sqrt(2 / 1), about 1.414.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolvoTra.Core
{
    public static class Statistics
    {
        public static float CalculateStdDev(IEnumerable<float> values)
        {
            float ret = 0;
            // With zero or one value the result stays 0; the sequence is enumerated several times.
            if (values.Count() > 1)
            {
                //Compute the Average      
                float avg = values.Average();
                //Perform the Sum of (value-avg)_2_2      
                double sum = values.Sum(d => Math.Pow(d - avg, 2));
                //Put it all together      
                ret = (float)Math.Sqrt((sum) / (values.Count() - 1));
            }
            return ret;
        }
    }
}
