/*
 * Bindable model of a sheet material: a name, a default flag, three Parameter-valued properties,
 * each tagged for comparison and with a ParameterCommand, and a creation time. Equal matches on
 * name alone, EqualEntity defers to Methods.Compare, and Clone copies through a JSON round trip.
 * There is no constructor, so the three Parameter properties are null until assigned or
 * deserialized.
 */
using System;
using System.Reflection;
using Ixdelia.BendMaster.Infrastructure.Attributes;
using Ixdelia.BendMaster.Infrastructure.Interfaces;
using Ixdelia.BendMaster.Infrastructure.StaticMethods;
using Newtonsoft.Json;
using Prism.Mvvm;

namespace Ixdelia.BendMaster.Infrastructure.Models
{
    /// <summary>
    /// 材料类
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class Material : BindableBase, IEqual<Material>, ICloneable, IEqualEntity<Material>
    {
        private string _name = string.Empty;
        private Parameter _EMoudle;
        private Parameter _Strength;
        private Parameter _StrainHardening;

        public string Name
        {
            get => _name;
            set
            {
                SetProperty(ref _name, value);
            }
        }

        /// <summary>
        /// Plain auto-property with no change notification; nothing here keeps it unique across
        /// materials.
        /// </summary>
        public bool IsDefault { get; set; }

        /// <summary>
        /// 弹性模量
        /// </summary>
        [NeedCompare(true)]
        [Parameter(ParameterCommand.EModule, false, false, false, true)]
        public Parameter EMoudle
        {
            get => _EMoudle;
            set { SetProperty(ref _EMoudle, value); }
        }

        /// <summary>
        /// 材料强度
        /// </summary>
        [NeedCompare(true)]
        [Parameter(ParameterCommand.MatStrth, false, false, false, true)]
        public Parameter Strength
        {
            get => _Strength;
            set { SetProperty(ref _Strength, value); }
        }

        /// <summary>
        /// 硬化抗力
        /// </summary>
        [NeedCompare(true)]
        [Parameter(ParameterCommand.StrainHardening, false, true, false, true)]
        public Parameter StrainHardening
        {
            get => _StrainHardening;
            set { SetProperty(ref _StrainHardening, value); }
        }

        public DateTime DateTimeCreated { get; set; }      

        /// <summary>
        /// The explicit null check returns false even when this material's Name has been set to
        /// null.
        /// </summary>
        public bool Equal(Material t)
        {
            if (t == null) return false;
            return t.Name == Name;
        }

        /// <summary>
        /// Unlike DownMoudle.Clone, this returns whatever deserialization yields, null included,
        /// without throwing.
        /// </summary>
        public object Clone()
        {
            return JsonConvert.DeserializeObject<Material>(JsonConvert.SerializeObject(this));
        }

        /// <summary>
        /// Name equality is not enough here; the result is whatever Methods.Compare decides for the
        /// two materials.
        /// </summary>
        public bool EqualEntity(Material t)
        {
            return Methods.Compare(this, t);
        }
    }
}
