// Stand-in for the USB key's (dongle's) driver library, a device that is not here: it finds no
// key attached, so it returns no records and leaves the hardware id empty.
using System.Collections.Generic;

namespace Cylatra.Tools
{
    public static class AppNox
    {
        /// <summary>
        /// The records of the attached key by number, and its hardware id through hardId.
        /// </summary>
        public static Dictionary<int, string> GetNoxData(ref string hardId)
        {
            hardId = "";
            return new Dictionary<int, string>();
        }
    }
}
