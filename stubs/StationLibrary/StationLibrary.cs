// Stand-in for the native 3D station library (a renderer that is not obtainable here): it keeps the scene's
// state (window, size, station, gripper, robot link, workpiece) and draws nothing.
using System;

namespace Ixdelia.BendMaster.Infrastructure.StaticMethods
{
    public static class StationLibrary
    {
        static IntPtr window;
        static double width, height;
        static string station, gripper, robot, workpiece;
        static int jointScene;

        /// <summary>Creates the scene on the given window; false without a window.</summary>
        public static bool InitialStationScene(IntPtr hwnd)
        {
            window = hwnd;
            return hwnd != IntPtr.Zero;
        }

        public static void ResizeStationScene(double w, double h)
        {
            if (w > 0 && h > 0) (width, height) = (w, h);
        }

        /// <summary>Loads the named station into the scene; false when no scene exists.</summary>
        public static bool LoadStation(string name)
        {
            if (window == IntPtr.Zero) return false;
            station = name;
            return true;
        }

        public static void LoadRobotGripper(string name) => gripper = station == null ? null : name;

        public static void OpenJPosValueScene(int index) => jointScene = index;

        public static void ConnectToRobot(int port, string ip) => robot = $"{ip}:{port}";

        public static void LoadPrdWorkpiece(string name) => workpiece = name;
    }
}
