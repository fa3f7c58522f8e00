/*
 * Sends the local date, then the local time, as two text commands, each awaited before the next is
 * sent.
 */
using HTS62_Programming_Tool.Network;
using HTS62_Programming_Tool.Properties;
using System;

namespace HTS62_Programming_Tool
{
    class SetDateTimeCommand : IHTSCommand
    {
        public void Execute(TCPController tcpController)
        {

            DateTime current = DateTime.Now;
            // Values are unpadded and day-first, so day 5 of month 3 gives "setdate 5 3 " then the
            // year.
            string request = "setdate " + current.Day.ToString() + " " + current.Month.ToString() + " " + current.Year.ToString() + "\r";
            tcpController.SendAndWait(request, HTSCommand.COMMAND_EXECUTION_TIMEOUT);

            // The clock is read again so the time sent reflects the moment after the date reply.
            current = DateTime.Now;
            request = "settime " + current.Hour.ToString() + " " + current.Minute.ToString() + " " + current.Second.ToString() + "\r";
            tcpController.SendAndWait(request, HTSCommand.COMMAND_EXECUTION_TIMEOUT);   
       
        }
    }
}
