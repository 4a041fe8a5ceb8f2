/*
 * Routes static logging calls to one shared, swappable IBWLogger, which is a ConsoleLogger until
 * SetLogger replaces it. Every public logging method, and also Enable and Disable, carries
 * Conditional attributes for UNITY_EDITOR and DEBUG. Calls to them are therefore removed at
 * compile time unless one of those symbols is defined. A shared enabled flag, set by Enable and
 * Disable, decides at runtime whether calls are forwarded. ConsoleLogger writes every level to
 * standard output without any level marker.
 */
using System;
using System.Diagnostics;


namespace com.pellano.slingo.log
{
    public class BWLogger
    {
        // no open ctor, only use singleton
        private BWLogger() {}

        private static IBWLogger instance = new ConsoleLogger();
		
		static private bool enabled = true;

        public static IBWLogger GetLogger()
        {
            return instance;
        }

        public static void SetLogger(IBWLogger logger)
        {
            // The swap takes effect for every later static call, since all of them read this one
            // field.
            instance = logger;
        }

		[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
		public static void Log(string channel, string msg)
		{
			if (enabled)
			{
				instance.Log(channel, msg);
			}
		}

		[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
		[Obsolete("Info() is obsolete; use Info(), Warning(), Error() or Exception() instead.")]
        public static void Info(string msg, bool newLine)
        {
			// Only this overload drops null messages before forwarding them.
			if (enabled && msg != null)
			{
              instance.Info(msg, newLine);
			}
        }
		
		[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
        public static void Info(string msg)
        {
			if (enabled)
			{
				instance.Info(msg);
			}
        }
        
		[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
        public static void Warning(string msg)
        {
			if (enabled)
			{
				instance.Warning(msg);
			}
        }
        
		[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
        public static void Error(string msg)
        {
			if (enabled)
			{
				instance.Error(msg);
			}
        }
        
		[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
        public static void Exception(Exception e)
        {
			if (enabled)
			{
				instance.Exception(e);
			}
        }

		[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
		public static void Enable()
		{
			enabled = true;
		}

		[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
		public static void Disable()
		{
			enabled = false;
		}
    }

    public class ConsoleLogger : IBWLogger
    {
        public ConsoleLogger(){}
		
        public void Log(string channel, string msg)
        {
            // The channel is ignored, and the message always ends with a newline.
            Info(msg, true);
        }
		
        // newLine optional and defaults to true
        public void Info(string msg, bool newLine = true)
        {
            if (newLine)
            {
                Console.WriteLine(msg);
            }
            else
            {
                Console.Write(msg);
            }
        }
		
        public void Info(string msg)
        {
            Console.WriteLine(msg);
        }
        
        public void Warning(string msg)
        {
            Console.WriteLine(msg);
        }
        
        public void Error(string msg)
        {
            Console.WriteLine(msg);
        }
        
        public void Exception(Exception e)
        {
            // The message and the stack trace go out as two lines, and inner exceptions are not
            // printed.
            Console.WriteLine(e.Message);
            Console.WriteLine(e.StackTrace);
        }
    }
}
