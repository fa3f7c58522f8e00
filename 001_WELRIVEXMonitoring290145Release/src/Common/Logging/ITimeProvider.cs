/*
 * Single-method contract that returns the current time as a DateTime.
 */
using System;

public interface ITimeProvider
{
   DateTime GetCurrentTime();
}
