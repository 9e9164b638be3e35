/*
 * Maps Parameter objects onto preconfigured Modbus tags by key, copying each parameter's Value
 * into the matching tag. The constructor keeps the caller's dictionary itself rather than a copy,
 * and Adapt changes the tags stored in it.
 */
using Ixdelia.E300T.Communication.Enums;
using Ixdelia.E300T.Communication.Models;
using Ixdelia.E300T.Infrastructure.Models;
using System.Collections.Generic;

namespace Ixdelia.E300T.Communication.Models
{
    public class ModbusTagAdapter
    {

        private Dictionary<string, Tag<ModbusTagParameter>> supportedTags { get; set; }

        = new Dictionary<string, Tag<ModbusTagParameter>>();

        public ModbusTagAdapter(Dictionary<string, Tag<ModbusTagParameter>> _supportedTags)
        {
            supportedTags = _supportedTags;
        }

        /// <summary>
        /// 适配单个parameter到tag 
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public Tag<ModbusTagParameter> Adapt(Parameter p)
        {
            if (supportedTags.ContainsKey(p.ParameterKey))
            {
                var tag = supportedTags[p.ParameterKey];
                // The stored tag itself is changed and returned, so every holder of it sees the
                // new Value, and a later Adapt with the same key overwrites it.
                tag.Value = p.Value;
                return tag;
            }
            return null;
        }

        /// <summary>
        /// 适配多个parameter到tag
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public List<Tag<ModbusTagParameter>> Adapt(List<Parameter> list)
        {
            List<Tag<ModbusTagParameter>> _list = new List<Tag<ModbusTagParameter>>();
            // Unknown keys add null, so the result has one entry per input at the same index.
            list.ForEach(s => _list.Add(Adapt(s)));
            return _list;
        }
    }
}
