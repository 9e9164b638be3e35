/*
 * Pairs a timestamp with a double reading; as a struct it is copied on every assignment.
 */
using System;

namespace Ixdelia.BendMaster.Infrastructure.Models
{
    public struct TimeData
    {
        public DateTime Time { get; set; }

        public double Value { get; set; }
    }
}
