/*
 * Exception type that carries no message or data beyond the base Exception.
 */
using System;

namespace HTS62_Programming_Tool.HTSCommands.Exceptions
{
    class EventHandlerRunningException : Exception
    {
        public EventHandlerRunningException() : base()
        {
        }
    }
}
