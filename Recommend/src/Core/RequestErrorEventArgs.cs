using System;

namespace Recommend.Core
{
    /// <summary>
    /// All values are set through the constructors and are read-only afterwards.
    /// </summary>
    public class RequestErrorEventArgs : EventArgs
    {
        Exception _error;
        string _dataype;
        string _messahe;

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
                return _dataype;
            }
        }

        public string Message
        {
            get
            {
                return _messahe;
            }
        }
        /// <summary>
        /// Message stays null with this overload; use the three-argument one when a user-facing
        /// text is needed.
        /// </summary>
        public RequestErrorEventArgs(string dataType, Exception error)
        {
            _error = error;
            _dataype = dataType;
        }

        public RequestErrorEventArgs(string dataType, Exception error, string message)
            : this(dataType, error)
        {
            _messahe = message;
        }
    }
}
