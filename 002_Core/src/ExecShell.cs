/*
 * Runs an external program and collects its standard output line by line. The command array gives
 * the program path at index 0 and its single argument string at index 1. SHELL_CMD holds the one
 * preset, which looks up su. A start failure returns null, while a read failure returns the lines
 * that arrived before it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Core
{
    public class ExecShell
    {
        public List<string> executeCommand(string[] shellCmd)
        {
            String line = null;
            List<String> fullResponse = new List<String>();
            Process localProcess = null;

            try
            {
                // Entries after index 1 are ignored.
                var startInfo = new ProcessStartInfo(shellCmd[0], shellCmd[1]);
                startInfo.UseShellExecute = false;
                startInfo.RedirectStandardOutput = true;
                localProcess = Process.Start(startInfo);
            }
            catch (Exception)
            {
                return null;
            }

            try
            {
                // ReadLine returns null at end of stream, which ends the loop once the process
                // closes its output.
                while ((line = localProcess.StandardOutput.ReadLine()) != null)
                {
                    Utilities.ConsoleLog(this.GetType().Name + "--> Line received: " + line);
                    fullResponse.Add(line);
                }
            }
            catch (Exception e)
            {
                Utilities.ConsoleLog(e.StackTrace);
            }

            Utilities.ConsoleLog(this.GetType().Name + "--> Full response was: " + fullResponse);
            return fullResponse;
        }
        public static class SHELL_CMD
        {
            public static string[] check_su_binary = { "/system/xbin/which", "su" }; 
        }
       
    }
}
