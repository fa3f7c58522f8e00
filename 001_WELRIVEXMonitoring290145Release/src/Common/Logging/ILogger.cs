/*
 * Logging contract with error, info and warning levels, each taking a plain message or a format
 * string with arguments.
 */
using System;

public interface ILogger
{
  void Error(Exception ex);
  void Error(String format, Exception ex);
  void Error(String message);
  void Error(String format, params object[] args);
  void Info(String message);
  void Info(String format, params object[] args);
  void Warn(String message);
  void Warn(String format, params object[] args);
}
