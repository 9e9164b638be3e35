/*
 * Holds a named password with its creation time, compares two entries by name only, and copies an
 * entry through a JSON round trip.
 */
using Ixdelia.E300T.Infrastructure.Interfaces;

using Newtonsoft.Json;

using Prism.Mvvm;

using System;

namespace Ixdelia.E300T.Infrastructure.Models
{
    /// <summary>
    /// 密码
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class AuthorityPassword : BindableBase, IEqual<AuthorityPassword>, ICloneable
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// 密码
        /// </summary>
        public string PassWordStr
        {
            get => _passWordStr;
            set => SetProperty(ref _passWordStr, value);
        }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime DateTimeCreated { get; set; }

        /// <summary>
        /// 深复制
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // The JSON round trip copies every public property, Name, PassWordStr and
            // DateTimeCreated, into a newly constructed object rather than returning this one.
            string str = JsonConvert.SerializeObject(this);
            return JsonConvert.DeserializeObject<AuthorityPassword>(str);
        }

        /// <summary>
        /// 比较
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public bool Equal(AuthorityPassword p)
        {
            // Only Name counts; a null p yields true only when Name is null, which the empty
            // default normally rules out.
            return p?.Name == Name;
        }
        private string _passWordStr = string.Empty;

        public AuthorityPassword()
        {
        }
    }
}
