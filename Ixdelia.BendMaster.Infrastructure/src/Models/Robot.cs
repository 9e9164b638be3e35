/*
 * Keeps robot connection settings: address, teach-pendant speed, project name and program name,
 * with built-in defaults. Every public setter rewrites the whole object as indented JSON to
 * RobotData.json in the application's base directory, so the file always follows the latest
 * assignment.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using NLog.Config;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Ixdelia.BendMaster.Infrastructure.Events;
using System;
using System.IO;

namespace Ixdelia.BendMaster.Infrastructure.Models
{
    public class Robot : BindableBase
    {
        private string _iPAddress = "192.168.60.68";
        /// <summary>
        /// IP地址
        /// </summary> 
        public string IPAddress
        {
            get { return _iPAddress; }
            set
            {
                SetProperty(ref _iPAddress, value);
                // The save runs even when SetProperty finds the value unchanged, so each
                // assignment rewrites the file.
                SaveRobotToFile(this, RobotFilePath);

            }
        }
        /// <summary>
        /// 机器人示教器速度
        /// </summary>
        private int _speed = 1;
        /// <summary>
        /// Newtonsoft skips private fields by default, so this path is not written into the JSON.
        /// Only the four public properties are.
        /// </summary>
        private string RobotFilePath = AppContext.BaseDirectory + "RobotData.json";
        /// <summary>
        /// 项目名
        /// </summary>
        private string _projectName = "PunchChange";

        /// <summary>
        /// 程序名
        /// </summary>
        private string _programName = "main";

        public int Speed
        {
            get { return _speed; }
            set
            {
                SetProperty(ref _speed, value);
                SaveRobotToFile(this, RobotFilePath);

            }
        }
        public string ProjectName
        {
            get { return _projectName; }
            set
            {
                SetProperty(ref _projectName, value);
                SaveRobotToFile(this, RobotFilePath);

            }
        }
        public string ProgramName
        {
            get { return _programName; }
            set
            {
                SetProperty(ref _programName, value);
                SaveRobotToFile(this, RobotFilePath);

            }
        }
        /// <summary>
        /// Serializes the given robot, which need not be this one, and creates or overwrites the
        /// file. File errors pass up to the setter's caller.
        /// </summary>
        public void SaveRobotToFile(Robot robot, string filePath)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings
            {
                Formatting = Formatting.Indented,
            };
            string data = JsonConvert.SerializeObject(robot, settings);
            File.WriteAllText(filePath, data);
        }
    }
}
