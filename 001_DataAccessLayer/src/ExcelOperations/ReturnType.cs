namespace DataAccessLayer.ExcelOperations
{
    public class ReturnType
    {
        public ReturnType()
        {
            _message = string.Empty;
            _return = ReturnDataType.success;
        }
        public ReturnDataType _return { get; set; }
        public string _message { get; set; }
    }
}
