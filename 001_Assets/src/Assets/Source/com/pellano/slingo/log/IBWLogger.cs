/*
 * The logging contract: a message to a named channel, a message at a fixed level, or an exception.
 */
using System;

namespace com.pellano.slingo.log
{
    public interface IBWLogger
    {
        void Log(string channel, string msg);
        void Info(string msg, bool newLine);
        void Info(string msg);
        void Warning(string msg);
        void Error(string msg);
        void Exception(Exception e);
    }
}
