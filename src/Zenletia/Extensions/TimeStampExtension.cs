using System;
using Zenletia.Support;

namespace Zenletia
{
    public static class TimeStampExtension
    {
        /// <summary>
        /// A server time stamp (milliseconds since 1970 UTC) as local time.
        /// </summary>
        public static DateTime JavaTimeStampToDateTime(this long javaTimeStamp)
        {
            return ZenleTiaUtils.JavaTimeStampToDateTime(javaTimeStamp);
        }
    }
}
