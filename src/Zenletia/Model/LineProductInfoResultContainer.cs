/*
 * Holds an int status code, a transactionID string and an RstMsg string.
 */
namespace Zenletia.Model
{
    public class LineProductInfoResultContainer
    {
        public int status { get; set; }

        public string transactionID { get; set; }

        public string RstMsg { get; set; }
    }
}
