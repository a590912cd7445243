/*
 * Thrown on purpose by the settings menu to test crash reporting.
 */
using System;

public class TestCrashException : Exception
{
    public TestCrashException(string message) : base(message)
    {
    }
}
