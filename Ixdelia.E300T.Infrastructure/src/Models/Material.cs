/*
 * Bindable material record with a name, a creation time, a default flag and three Parameter
 * values, each tagged with a ParameterCommand and marked NeedCompare. Equal treats two materials
 * as the same by Name alone, while EqualEntity hands the comparison to the generic Compare
 * extension. Clone makes a deep copy through a JSON round trip.
 */
using Ixdelia.E300T.Infrastructure.Attributes;
using Ixdelia.E300T.Infrastructure.Interfaces;
using Ixdelia.E300T.Infrastructure.StaticMethods;
using Newtonsoft.Json;
using Prism.Mvvm;
using System;

namespace Ixdelia.E300T.Infrastructure.Models
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class Material : BindableBase, IEqual<Material>, ICloneable, IEqualEntity<Material>
    {
        private string _name = string.Empty;
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        [NeedCompare(true)]
        [Parameter(ParameterCommand.EModule)]//杨氏模量
        public Parameter EMoudle
        {
            get { return _EMoudle; }
            set { SetProperty(ref _EMoudle, value); }
        }

        [NeedCompare(true)]
        [Parameter(ParameterCommand.MatStrth)]//材料强度
        public Parameter Strength
        {
            get { return _Strength; }
            set { SetProperty(ref _Strength, value); }
        }

        [NeedCompare(true)]
        [Parameter(ParameterCommand.StrainHardening, false, true)]//应变硬化指数
        public Parameter StrainHardening
        {
            get { return _StrainHardening; }
            set { SetProperty(ref _StrainHardening, value); }
        }

        /// <summary>
        /// Has no initializer, so it stays DateTime.MinValue until something assigns it.
        /// </summary>
        public DateTime DateTimeCreated { get; set; }
        public bool IsDefault { get; set; } = false;

        //不序列化
        private Parameter _EMoudle;
        private Parameter _Strength;
        private Parameter _StrainHardening;
        public bool Equal(Material t)
        {
            // A null argument is never equal; otherwise materials with the same Name match even
            // when their parameters differ.
            if (t is null) return false;
            return t.Name == Name;
        }

        public object Clone()
        {
            // Json.NET writes public properties only, so the copy carries Name, the three
            // parameters, DateTimeCreated and IsDefault. Within each Parameter, members marked
            // JsonIgnore come back null.
            var json = JsonConvert.SerializeObject(this);
            return JsonConvert.DeserializeObject<Material>(json);
        }

        public bool EqualEntity(Material t)
        {
            return this.Compare<Material>(t);
        }
    }
}
