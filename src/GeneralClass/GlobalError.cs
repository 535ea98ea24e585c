/*
 * Reports an error by writing "caption: message" to standard output.
 */
using System;

namespace GeneralClass
{
    public static class GlobalError
    {
        public static void Show(string message, string caption)
        {
            Console.WriteLine(caption + ": " + message);
        }
    }
}
