/*
 * Carries one axis button event to a command: axis id, label, step amount, press state and
 * direction.
 */
namespace Ixdelia.BendMaster.UI.Models
{
    public class AxisCommandParameter
    {
        public int AxisId { get; set; }
        public string AxisLabel { get; set; }
        public double AxisValue { get; set; }
        public bool IsPressed { get; set; }
        public bool IsIncrease { get; set; }
    }
}
