/*
 * Keeps any property whose JSON name is exactly "isNotForever" out of serialized output by giving
 * it a ShouldSerialize predicate that always returns false; every other property keeps the default
 * contract.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Reflection;

namespace Brireria.Core.Program.Model.Data
{
    public class PublishContractResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            if (property.PropertyName == "isNotForever")
            {
                property.ShouldSerialize = new Predicate<object>(x =>
                {
                    return false;
                });
            }

            return property;
        }
    }
}
