using System;

namespace DataAccessLayer.ExcelOperations
{
	/// <summary>
	/// Outcome of an IExcel call; the fields start as success with no message and no value.
	/// </summary>
    public class ReturnType
    {
        public ReturnType()
        {
            _message = string.Empty;
            _return = ReturnDataType.success;
        }

		public ReturnType(ReturnDataType returnType, string message, Object returnValue)
		{
			_return = returnType;
			_message = message;
			_returnValue = returnValue;
		}
		/// <summary>
		/// Because a plain new ReturnType() already reports success, code signalling an error must
		/// set _return explicitly.
		/// </summary>
        public ReturnDataType _return { get; set; }
        public string _message { get; set; }
		public Object _returnValue { get; set; }
    }
}
