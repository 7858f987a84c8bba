// Stand-in for dogcheckrevit.exe, the program that checks the hardware key for RevitCommand.SoftdogCheck.
// There is no key here: it always refuses. It exits with 0, which is never the code the check expects.
namespace DogCheck
{
    static class Program
    {
        static int Main(string[] args)
        {
            return 0;
        }
    }
}
