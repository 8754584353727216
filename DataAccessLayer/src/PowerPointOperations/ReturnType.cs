/*
 * Carries the outcome of a PowerPoint operation as a status and a message. A new instance reports
 * success with an empty message.
 */
namespace DataAccessLayer.PowerPointOperations
{
    public class ReturnType
    {
        public ReturnType()
        {
            _message = string.Empty;
            _return = ReturnDataType.success;
        }
        /// <summary>
        /// The message comes first, then the status, which is the reverse of the Excel ReturnType
        /// constructor's order.
        /// </summary>
        public ReturnType(string message, ReturnDataType type)
        {
            _message = message;
            _return = type;
        }
        public ReturnDataType _return { get; set; }
        public string _message { get; set; }
    }
}
