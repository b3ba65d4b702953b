/*
 * Parses text into enum type T with Enum.Parse, matching names case-sensitively, and casts the
 * boxed result.
 */
using System;

namespace Gardavik.Assets.WoonlastenWebservice.Shared.Utilities
{
    public static class EnumHelper
    {
        public static T FromString<T>(string value)
        {
            return (T) Enum.Parse(typeof(T), value);
        }
    }
}
