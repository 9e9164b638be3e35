// Stand-in for the robot SDK's data types (IxdeliaApiForPublic, namespace ObvaZo as the SDK names them).
using System.Collections.Generic;

namespace ObvaZo
{
    public class E_ROB_POS_CLI
    {
        public int posType;
        public List<int> posCfg = new List<int>();
        public List<double> posValue = new List<double>();
    }

    public class E_ROB_SPEED_CLI
    {
        public double m_Per, m_Tcp, m_ori, m_exj_l, m_exj_r;
    }

    public class E_ROB_ZONE_CLI
    {
        public int m_ZoneType;
        public double m_Per, m_dis, m_vConst;
    }

    public class E_ROB_PROGNAME_CLI
    {
        public string exeprogramName = "";
    }

    /// <summary>Result of a motion command: the job id, -1 when refused.</summary>
    public class E_ROB_MOVJOB_CLI
    {
        public int m_jobID;
    }
}
