using System;

namespace Brireria.Base.Network.Tcp
{
	/// <summary>
	/// Represents an exception that <br>occurs</br> when an operation is <br>attempted</br> on an already completed object or resource.
	/// </summary>
	public class AlreadyDoneException : Exception
	{
        /// <summary>
        /// Initializes a new instance of the AlreadyDoneException class with the specified message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public AlreadyDoneException(string message) : base(message)
        {
        }
    }
}
