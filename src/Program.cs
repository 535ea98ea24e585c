/*
 * Creates the BrironexTemp folder beside the program, then constructs EMilan with the first
 * argument.
 */
using System.IO;
using SystemClass;

namespace EMilan
{
    public class Program
    {
        public static void Main(string[] args)
        {
            Directory.CreateDirectory(Path.Combine(General.gblstrExecutableDir, "BrironexTemp"));
            new EMilan(args[0]);
        }
    }
}
