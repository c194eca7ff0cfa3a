// Stand-in for the LINE-like "ZaldaTra" SDK's message models and JSON helper: a request to the native side and the parts of its answer.
using LitJson;

namespace ZaldaTra
{
    public class ZaldaTraRequestDataModel
    {
        public string serviceId;
        public string transactionId;
        public string request;
        public string lineChannelId;
    }

    public class ZaldaTraResponseModel
    {
        public int status;
        public short command;
        public string transactionId;
        public string serviceId;
        public ZaldaTraJsonNode RstMsg;
    }

    public class ZaldaTraLanModel
    {
        public string category;
        public string termId;
        public string documentId;
        public string title;

        public string ToJson()
        {
            return JsonMapper.ToJson(this);
        }
    }

    /// <summary>
    /// A JSON object of an answer: ToString gives its JSON text, and a member reads as text (null when absent).
    /// </summary>
    public class ZaldaTraJsonNode
    {
        readonly JsonData data;

        public ZaldaTraJsonNode(JsonData data)
        {
            this.data = data;
        }

        public string this[string key]
        {
            get
            {
                if (data == null || !data.IsObject || !data.ContainsKey(key) || data[key] == null)
                {
                    return null;
                }
                JsonData value = data[key];
                return value.IsString ? (string)value : value.ToJson();
            }
        }

        public override string ToString()
        {
            return data == null ? "null" : data.ToJson();
        }
    }

    public class ZaldaTraJSONUtil
    {
        public string jsonString;

        JsonData reader;

        public void makeReader()
        {
            reader = JsonMapper.ToObject(jsonString);
        }

        /// <summary>
        /// The member as text (a number as its digits); null when absent.
        /// </summary>
        public string GetVal(string key)
        {
            return new ZaldaTraJsonNode(reader)[key];
        }

        public ZaldaTraJsonNode GetValJsonNode(string key)
        {
            return reader.ContainsKey(key) ? new ZaldaTraJsonNode(reader[key]) : null;
        }
    }
}
