/*
 * Groups a name with two string-keyed stream dictionaries, one for productivity and one for powder
 * charts.
 */
using System.Collections.Generic;
using System.IO;

namespace RalmeRia.Dtos
{
    /// <summary>
    /// Represents all needed powder and productivity streams.
    /// </summary>
    public class OptiStarChartStreams
    {
        /// <summary>
        /// The dictionaries are kept as passed, not copied, and nothing here disposes their
        /// streams.
        /// </summary>
        public OptiStarChartStreams(string optiStarName, IDictionary<string, Stream> productivityStreams, IDictionary<string, Stream> powderStreams)
        {
            OptiStarName = optiStarName;
            ProductivityStreams = productivityStreams;
            PowderStreams = powderStreams;
        }

        public string OptiStarName { get; }

        public IDictionary<string, Stream> ProductivityStreams { get; }

        public IDictionary<string, Stream> PowderStreams { get; }
    }
}
