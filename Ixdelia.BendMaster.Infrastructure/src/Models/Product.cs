/*
 * Models one bend program: its name, material, thickness, machine width, image name, tool
 * configuration, bend steps, robot steps, zone pick data and order number. Most properties raise
 * change notifications through BindableBase. Equality is by Name only. Clone makes a full copy by
 * writing the object to JSON and reading it back, so the copy's collections and items are new
 * objects.
 */
using System;
using Ixdelia.BendMaster.Infrastructure.Interfaces;
using Ixdelia.BendMaster.Infrastructure.Models;
using System.Collections.ObjectModel;
using System.Reflection;

using Ixdelia.BendMaster.UI.Models;
using Newtonsoft.Json;
using System.Diagnostics.Eventing.Reader;


namespace Ixdelia.BendMaster.Infrastructure.Models
{
    /// <summary>
    /// Implements IEqual by comparing names and ICloneable through a JSON round trip.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class Product : Prism.Mvvm.BindableBase, IEqual<Product>, ICloneable
    {
        /// <summary>
        /// 是否刷新过上下模
        /// </summary>
        public bool IsToolRefreshed;

        /// <summary>
        /// 克隆方法
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // 创建新的`JsonSerializerSettings`实例，并配置序列化选项
            JsonSerializerSettings settings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Objects
            };

            // 使用新的序列化选项对当前实例进行深拷贝
            string serializedObject = JsonConvert.SerializeObject(this, settings);
            // TypeNameHandling.Objects writes each object's type name, so items come back as the
            // same runtime types. Newtonsoft also copies public fields such as IsToolRefreshed.
            return JsonConvert.DeserializeObject<Product>(serializedObject, settings);
        }


        private int _id;
        /// <summary>
        /// Backs both Name and ProgramName, so the two always read the same value.
        /// </summary>
        private string _programName;
        private int _stepNumber;
        private string _materialType;
        private DateTime _dateTimeCreated;
        //创建时间
        private double _thickness;
        //厚度
        private bool _IsSelected;
        //是否选中
        private double _machineWidth = 3200;
        //后档料尺寸
        private string _ImageStr = string.Empty;
        //图片名称
        private ObservableCollection<ToolModel> _toolConfiguration = new ObservableCollection<ToolModel>();

        /// <summary>
        /// 折弯步骤 列表
        /// </summary>
        private ObservableCollection<Step> _steps = new ObservableCollection<Step>();

        /// <summary>
        /// 机器人步骤
        /// </summary>
        private ObservableCollection<RobotStep> _robotSteps = new ObservableCollection<RobotStep>();

        private string _robotProgramName;
        private string _bendProgramName;
        /// <summary>
        /// One MaterialPickingData entry per zone, each with its own offsets, height and plate
        /// counts.
        /// </summary>
        private ObservableCollection<MaterialPickingData> _zoneData = new ObservableCollection<MaterialPickingData>();
        private string _orderNumber;

        /// <summary>
        /// Only names are compared, so products with different steps but the same name are equal. A
        /// null argument gives null, which equals this.Name when that is null too.
        /// </summary>
        public bool Equal(Product t)
        {
            return t?.Name == this.Name;
        }

        /// <summary>
        /// Collections start empty from their field initializers, MachineWidth starts at 3200 and
        /// ImageStr starts empty. All other fields keep their defaults.
        /// </summary>
        public Product()
        {
        }

        public int Id
        {
            get { return this._id; }
            set { SetProperty(ref _id, value); }
        }

        /// <summary>
        /// Writes the shared field directly, so setting Name raises no change notification, while
        /// setting ProgramName does.
        /// </summary>
        public string Name
        {
            get { return _programName; }
            set { this._programName = value; }
        }

        public string ProgramName
        {
            get { return this._programName; }
            set { SetProperty(ref _programName, value); }
        }

        public int StepNumber
        {
            get { return this._stepNumber; }
            set { SetProperty(ref _stepNumber, value); }
        }

        public string MaterialName
        {
            get { return this._materialType; }
            set { SetProperty(ref _materialType, value); }
        }

        public DateTime DateTimeCreated
        {
            get { return this._dateTimeCreated; }
            set { SetProperty(ref _dateTimeCreated, value); }
        }

        public double Thickness
        {
            get { return this._thickness; }
            set { SetProperty(ref _thickness, value); }
        }

        public bool IsSelected
        {
            get { return this._IsSelected; }
            set { SetProperty(ref _IsSelected, value); }
        }

        public double MachineWidth
        {
            get { return this._machineWidth; }
            set { SetProperty(ref _machineWidth, value); }
        }

        public string ImageStr
        {
            get { return this._ImageStr; }
            set { SetProperty(ref _ImageStr, value); }
        }

        /// <summary>
        /// Replacing the collection raises a notification. Adding or removing items is reported by
        /// the ObservableCollection itself.
        /// </summary>
        public ObservableCollection<ToolModel> ToolConfiguration
        {
            get { return this._toolConfiguration; }
            set { SetProperty(ref _toolConfiguration, value); }
        }

        public string RobotProgramName
        {
            get { return this._robotProgramName; }
            set { SetProperty(ref _robotProgramName, value); }
        }
        public string BendProgramName
        {
            get { return this._bendProgramName; }
            set { SetProperty(ref _bendProgramName, value); }
        }

        public ObservableCollection<Step> Steps
        {
            get { return this._steps; }
            set { SetProperty(ref _steps, value); }
        }

        public ObservableCollection<RobotStep> RobotSteps
        {
            get { return this._robotSteps; }
            set { SetProperty(ref _robotSteps, value); }
        }


        public ObservableCollection<MaterialPickingData> ZoneData
        {
            get { return this._zoneData; }
            set { SetProperty(ref _zoneData, value); }
        }
        public string OrderNumber
        {
            get { return this._orderNumber; }
            set { SetProperty(ref _orderNumber, value); }
        }
    }
}
