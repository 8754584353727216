/*
 * Holds fixed separator strings for connection parameters and the character set used to split SQL
 * text.
 */
using System;

namespace DataAccessLayer.DBOperations
{
  public static class Constants
  {
    public const String ParameterDivider = ";";
    public const String ParameterValueDivider = "=";
    public const String ConfigSingleton = "true";

    /// <summary>
    /// Builds a new array on each call, so one caller can change it without affecting others.
    /// </summary>
    public static Char[] SqlDivider()
    {
      return ",*()-\r\n\t ".ToCharArray();
    }

    public static readonly String NewLine = Environment.NewLine;
  }
}
