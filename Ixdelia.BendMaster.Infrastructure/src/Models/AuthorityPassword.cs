/*
 * Bindable record pairing a permission name with its password text and a creation time. Two
 * records count as equal when their names match, whatever their passwords. Clone makes an
 * independent copy by a JSON round trip, so only serialized properties carry over.
 */
using Ixdelia.BendMaster.Infrastructure.Interfaces;
using Newtonsoft.Json;
using Prism.Mvvm;
using System;
using System.Reflection;

namespace Ixdelia.BendMaster.Infrastructure.Models
{
    /// <summary>
    /// 权限密码
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class AuthorityPassword : BindableBase, IEqual<AuthorityPassword>, ICloneable
    {
        /// <summary>
        /// 权限名称
        /// </summary>
        public string Name { get; set; } = string.Empty;

        private string _passWordStr = string.Empty;
        public string PassWordStr
        {
            get { return _passWordStr; }
            set { SetProperty(ref _passWordStr, value); }
        }

        /// <summary>
        /// For a null argument, p?.Name is null, so the result is false unless this record's Name
        /// has itself been set to null.
        /// </summary>
        public bool Equal(AuthorityPassword p)
        {
            return p?.Name == this.Name;
        }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime DateTimeCreated { get; set; }

        public object Clone()
        {
            // The serialize-then-deserialize pair gives a new object with no references shared
            // with this one.
            var clone = JsonConvert.DeserializeObject<AuthorityPassword>(JsonConvert.SerializeObject(this));
            if (clone == null)
            {
                throw new InvalidOperationException("反序列化失败，无法克隆对象。");
            }
            return clone;
        }
    }
}
