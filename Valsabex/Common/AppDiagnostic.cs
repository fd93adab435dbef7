using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Valsabex.Common
{
   public class AppDiagnostic
   {
      [DllImport("User32.dll")]
      public static extern Int32 ShowWindowAsync(IntPtr hWnd, int swCommand);

      /// <summary>
      /// Displays others app instance running.
      /// </summary>
      public static void AppOtherInstanceRunningShow()
      {
         var instances = AppDiagnostic.GetAppInstancesRunningProcesses();

         // One match is the current process itself.
         if (instances.Length > 1)
         {
            for (int i = 0; i < instances.Length; i++)
            {
               if (instances[i].Id != Process.GetCurrentProcess().Id)
               {
                  // Minimize (2) then restore (9) brings the window back to its normal state; only
                  // the first other instance found is shown.
                  ShowWindowAsync(instances[i].MainWindowHandle, 2);
                  ShowWindowAsync(instances[i].MainWindowHandle, 9);
                  break;
               }
            }
         }
      }

      /// <summary>
      /// Check for a running application other instance.
      /// </summary>
      /// <returns><c>true</c> If application other instance is running; otherwise, <c>false</c>.</returns>
      public static bool IsAppOtherInstanceRunning()
      {
         Process currentInstance = Process.GetCurrentProcess();
         Process[] processes = GetAppInstancesRunningProcesses();
         if (processes.Length == 1)
            return false;

         foreach (Process process in processes)
         {
            // A same-named process counts only when its version-info comments match this one's.
            if ((process.Id != currentInstance.Id) &&
                (process.MainModule.FileVersionInfo.Comments == currentInstance.MainModule.FileVersionInfo.Comments))
               return true;
         }

         return false;
      }

      /// <summary>
      /// Gets the application instances running processes.
      /// </summary>
      /// <returns></returns>
      public static Process[] GetAppInstancesRunningProcesses()
      {
         // Matches by process name only, and the current process is always included.
         return Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
      }
   }
}
