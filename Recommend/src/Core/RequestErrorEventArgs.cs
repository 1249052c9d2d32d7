/*
 * Carries the details of a failed request: the DataType string, the exception and an optional
 * message, set only through the constructors and exposed read-only.
 */
using System;

namespace Recommend.Core
{
    public class RequestErrorEventArgs : EventArgs
    {
        Exception _error;
        string _dataType;
        string _message;

        public Exception Error
        {
            get
            {
                return _error;
            }
        }

        public string DataType
        {
            get
            {
                return _dataType;
            }
        }

        public string Message
        {
            get
            {
                return _message;
            }
        }
        /// <summary>
        /// This overload leaves Message null.
        /// </summary>
        public RequestErrorEventArgs(string dataType, Exception error)
        {
            _error = error;
            _dataType = dataType;
        }

        public RequestErrorEventArgs(string dataType, Exception error, string message)
            : this(dataType, error)
        {
            _message = message;
        }
    }
}
