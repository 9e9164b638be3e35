/*
 * Named key/value store whose Add rejects duplicate keys and whose indexer setter only updates
 * existing keys, so new entries must come through Add. Container is public, so direct use of it
 * bypasses these checks.
 */
using Ixdelia.E300T.Communication.Enums;
using Ixdelia.E300T.Infrastructure.Interfaces;
using Ixdelia.E300T.Infrastructure.Models;
using System;
using System.Collections.Generic;
using System.Text;

namespace Ixdelia.E300T.Communication.Models
{
    public class ParamCollection :  IEqual<ParamCollection>
    {

        public string Name { get; set; } = string.Empty;
        public Dictionary<string,object>  Container= new Dictionary<string, object>();

        public DateTime DateTimeCreated { get; set; }

        public void Add(string key, object value)
        {
            if (Container.ContainsKey(key))
                throw new ArgumentException("key " + key + " already exist!");
            Container.Add(key, value);
        }
        public void Remove(string key)
        {
            // Removing a missing key is silently ignored.
            if (Container.ContainsKey(key))
                Container.Remove(key);
        }
        public object this[string key]
        {
            get
            {
                // A missing key returns null instead of throwing, unlike the setter below.
                if (Container.ContainsKey(key)) return Container[key];

                return default;
            }
            set
            {
                if (Container.ContainsKey(key)) Container[key] = value;
                else
                    throw new ArgumentException("key " + key + " not exist!");
            }
        }
        public bool ContainsKey(string key)
        {
            return Container.ContainsKey(key);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var item in Container)
            {
                sb.AppendLine($"Key:{item.Key},Value:{item.Value}");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Two collections count as equal when their names match, whatever their contents; a null
        /// argument throws NullReferenceException.
        /// </summary>
        public bool Equal(ParamCollection t)
        {
            return t.Name == Name;
        }
    }
}
