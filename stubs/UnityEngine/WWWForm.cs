// Stand-in for the engine's web form: the headers a form post starts with.
using System.Collections.Generic;

namespace UnityEngine
{
    public class WWWForm
    {
        // A new dictionary on each read, as the engine gives.
        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> result = new Dictionary<string, string>();
                result["Content-Type"] = "application/x-www-form-urlencoded";
                return result;
            }
        }
    }
}
