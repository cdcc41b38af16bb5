/*
 * Maps a TagName value to its declared name; undefined values give null.
 */
using System;

namespace Adman
{
    public static class Util
    {
        public static string AsString(object enumEl)
        {
            return Enum.GetName(typeof(TagName), enumEl);
        }
    }
}
