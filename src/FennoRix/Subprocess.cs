using System.Diagnostics;
using System.Threading.Tasks;

namespace FennoRix
{
    /// <summary>
    /// What a program run by Subprocess wrote to its standard output.
    /// </summary>
    public class SubprocessResult
    {
        public string Stdout;
    }

    public static class Subprocess
    {
        /// <summary>
        /// Runs the program, captures its standard output and waits at most
        /// timeoutMilliseconds for it to end; what it wrote by then is returned.
        /// </summary>
        public static SubprocessResult RunProgram(string path, string arguments, int timeoutMilliseconds)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(path, arguments);
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            startInfo.CreateNoWindow = true;

            using (Process process = Process.Start(startInfo))
            {
                Task<string> output = process.StandardOutput.ReadToEndAsync();
                output.Wait(timeoutMilliseconds);
                SubprocessResult result = new SubprocessResult();
                result.Stdout = output.IsCompleted ? output.Result : string.Empty;
                return result;
            }
        }
    }
}
