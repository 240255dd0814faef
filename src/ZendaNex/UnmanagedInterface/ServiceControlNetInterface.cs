/*
 * Manages Windows services by name, using the registry service key and ServiceController, and ends
 * processes by name. The registry helpers read or write values under
 * HKLM\SYSTEM\CurrentControlSet\services\<name>. Start and stop first go through
 * FindServiceController, which scans the installed services ignoring case. StopService sends a
 * stop and waits up to 15 seconds for Stopped; if that wait fails for any reason, it falls back to
 * KillProcessList. Each method catches its own exceptions, logs them with the last Win32 error,
 * and reports failure through a bool or a null result.
 */
using System;
using System.ServiceProcess;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace FenbeRex.ZendaNex.UnmanagedInterface
    {
    public class ServiceControlNetInterface
        {
        /// <summary>
        /// Reads a named value from the service key and returns it through a_szServiceBinPath with
        /// double quotes and surrounding blanks removed. If the service key is absent, the path is
        /// set to null and the result is false. If the value is missing, the cast leaves null and
        /// Replace throws; the catch then returns false.
        /// </summary>
        public static bool
         GetServiceBinPath(
        String
         a_szServiceName,
        String
         szServiceBinPathKeyname,
        ref String
         a_szServiceBinPath)
            {
            Log4cplus.DEBUG_LogMessage("Enter");
            bool l_bRetVal = true;
            RegistryKey l_RegServiceKey = null;
            // The path is built by plain concatenation, so a_szServiceName must be the service key
            // name itself, though registry lookups ignore case.
            String l_szRegKeyBase = "SYSTEM\\CurrentControlSet\\services\\" + a_szServiceName;


            try
                {
                using (l_RegServiceKey = Registry.LocalMachine.OpenSubKey(l_szRegKeyBase))
                    {
                        if (l_RegServiceKey == null)
                        {
                            a_szServiceBinPath = null;
                            Log4cplus.INFO_LogMessage(String.Format("The Services {0} not found in the system", a_szServiceName));

                            l_bRetVal = false;
                        }
                        else
                        {
                        // The cast requires a string-typed value; any other registry type throws
                        // InvalidCastException and the method returns false.
                        a_szServiceBinPath = (string)l_RegServiceKey.GetValue(szServiceBinPathKeyname);
                        // Each quote becomes a space rather than being removed, and Trim then
                        // drops only the outer blanks: "C:\A B\svc.exe" -k x becomes C:\A
                        // B\svc.exe  -k x, with two spaces before -k and the arguments kept.
                        a_szServiceBinPath = a_szServiceBinPath.Replace('"', ' ');
                        a_szServiceBinPath = a_szServiceBinPath.Trim();
                        }
                    }
                    }
            catch (Exception e)
                {
                Log4cplus.ERROR_LogMessage(String.Format("Exception: Occurred errCode {0}, System Description {1}",
                Marshal.GetLastWin32Error(), e.Message));
                l_bRetVal = false;
                }


            Log4cplus.DEBUG_LogMessage("Leave");
            return (l_bRetVal);

            }

        /// <summary>
        /// Writes pServiceDescription under the given value name only when that value is missing or
        /// an empty string, so an existing description is never overwritten. The result is true
        /// when the service key is absent, which is only logged. It is false only when an exception
        /// occurs, for example when write access to the key is refused.
        /// </summary>
        public static bool
            BuildServiceDescription(
            String
            a_szServiceName,
            String
            szServiceDescriptionKeyname,
            String
            pServiceDescription)
            {
            Log4cplus.DEBUG_LogMessage("Enter");
            bool l_bRetVal = true;
            RegistryKey l_RegServiceKey = null;
            String l_szRegKeyBase = "SYSTEM\\CurrentControlSet\\services\\" + a_szServiceName;
            try
                {
                // Write access is requested here because SetValue on a read-only key throws
                // UnauthorizedAccessException.
                using (l_RegServiceKey = Registry.LocalMachine.OpenSubKey(l_szRegKeyBase, true))
                    {
                         if (l_RegServiceKey == null)
                        {
                            Log4cplus.INFO_LogMessage(String.Format("The Services {0} not found in the system", a_szServiceName));
                        }
                        else
                        {
                        String l_RegServiceDescription = String.Empty;
                        // The String.Empty default makes a missing value and an empty one take the
                        // same path to the write; a non-string value makes the cast throw.
                        l_RegServiceDescription = (string)l_RegServiceKey.GetValue(szServiceDescriptionKeyname, String.Empty);
                        if (String.Empty == l_RegServiceDescription)
                        {
                            l_RegServiceKey.SetValue(szServiceDescriptionKeyname, pServiceDescription);
                        }
                        }
                    }
                }
            catch (Exception e)
                {
                Log4cplus.ERROR_LogMessage(String.Format("Exception: Occurred error Code {0}, System Description {1})",
                    Marshal.GetLastWin32Error(), e.Message));

                l_bRetVal = false;
                }


            Log4cplus.DEBUG_LogMessage("Leave");
            return (l_bRetVal);

            }



        /// <summary>
        /// Reads the service's WOW64 DWORD into bWow64, using 0 when the value is absent. When the
        /// service key is missing, bWow64 keeps the caller's value and the result is still true, so
        /// the bool reports only whether an exception occurred.
        /// </summary>
        public static bool
             IsWow64Service(
            String
             a_szServiceName,
            ref int bWow64)
            {
            Log4cplus.DEBUG_LogMessage("Enter");
            bool l_bRetVal = true;
            RegistryKey l_RegServiceKey = null;
            String l_szRegKeyBase = "SYSTEM\\CurrentControlSet\\services\\" + a_szServiceName;
            try
                {
                using (l_RegServiceKey = Registry.LocalMachine.OpenSubKey(l_szRegKeyBase))
                {

                    if (l_RegServiceKey == null)
                    {
                        Log4cplus.INFO_LogMessage(String.Format("The Services {0} not found in the system", a_szServiceName));
                    }
                    else
                    {
                    // The unboxing cast accepts only a DWORD; a QWORD or string value throws, so
                    // the method returns false and bWow64 is unchanged.
                    bWow64 = (int)l_RegServiceKey.GetValue("WOW64", 0);
                    Log4cplus.INFO_LogMessage(String.Format("Info:Service: {0} is a Wow64={1}",
                        a_szServiceName, bWow64));
                    }

                }
                }
            catch (Exception e)
                {
                Log4cplus.ERROR_LogMessage(String.Format("Exception: Occurred error Code {0}, System Description {1})",
                    Marshal.GetLastWin32Error(), e.Message));

                l_bRetVal = false;
                }


            Log4cplus.DEBUG_LogMessage("Leave");
            return (l_bRetVal);

            }


        /// <summary>
        /// Returns the first controller from GetServices whose ServiceName equals a_szServiceName
        /// ignoring case. Display names are not compared. The result is null when nothing matches
        /// or when enumeration throws; a null a_szServiceName throws inside the loop and also gives
        /// null.
        /// </summary>
        public static ServiceController
            FindServiceController(
            String
            a_szServiceName)
            {
            Log4cplus.DEBUG_LogMessage("Enter");
            ServiceController l_ServiceController = null;

            try
                {
                // GetServices lists non-driver services, so device driver services are never found
                // here.
                ServiceController[] services = ServiceController.GetServices();

                foreach (ServiceController service in services)
                    {
                    // The invariant culture keeps names with letters such as 'I' matching in
                    // every culture.
                    if (service.ServiceName.ToLowerInvariant() == a_szServiceName.ToLowerInvariant())
                        {
                        l_ServiceController = service;
                        break;
                        }
                    }
                }
            catch (Exception e)
                {
                Log4cplus.ERROR_LogMessage(String.Format("Exception: Occurred errCode {0}, System Description {1}",
                    Marshal.GetLastWin32Error(), e.Message));
                l_ServiceController = null;
                }

            Log4cplus.DEBUG_LogMessage("Leave");
            return (l_ServiceController);
            }

        /// <summary>
        /// Sends a start request to a service that is not Running and returns without waiting;
        /// WaitForServiceStatus can be used afterwards to wait for Running. The result is true when
        /// the service is not installed or already running, and false when Start throws.
        /// </summary>
        public static Boolean
            StartService(String
            a_szServiceName)
            {

            Log4cplus.DEBUG_LogMessage("Enter");
            bool l_bRetVal = true;
            ServiceController l_ServiceController = null;

            try
                {
                l_ServiceController = FindServiceController(a_szServiceName);

                if (l_ServiceController == null)
                    {
                    Log4cplus.INFO_LogMessage(String.Format("The Service not install {0}", a_szServiceName));
                    }
                else if (l_ServiceController.Status != ServiceControllerStatus.Running)
                    {
                    l_ServiceController.Start();
                    }
                }
            catch (Exception e)
                {
                Log4cplus.ERROR_LogMessage(String.Format("Exception: Occurred errCode {0}, System Description {1}",
                    Marshal.GetLastWin32Error(), e.Message));
                l_bRetVal = false;
                }


            Log4cplus.DEBUG_LogMessage("Leave");
            return (l_bRetVal);

            }


        /// <summary>
        /// Stops a service and waits up to 15 seconds for Stopped, killing the named processes if
        /// it does not get there. The result is true when the service is absent or stops in time.
        /// After a failed wait, the result is KillProcessList's, which is true for a null or empty
        /// list.
        /// </summary>
        public static Boolean
            StopService(String
            a_szServiceName,
            String[]
            a_processToKillList)
            {

            Log4cplus.DEBUG_LogMessage("Enter");
            bool l_bRetVal = true;
            ServiceController l_ServiceController = null;
            TimeSpan l_RequiredTimeout = TimeSpan.FromMilliseconds(15000);

            try
                {
                l_ServiceController = FindServiceController(a_szServiceName);

                if (l_ServiceController == null)
                    {
                    Log4cplus.INFO_LogMessage(String.Format("The Service not install {0}", a_szServiceName));
                    }
                else
                    {
                    try
                        {
                        // A stop is sent only from these five states. A service already Stopped or
                        // StopPending gets no second stop but still goes through the wait below.
                        if (l_ServiceController.Status == ServiceControllerStatus.StartPending ||
                            l_ServiceController.Status == ServiceControllerStatus.Running ||
                            l_ServiceController.Status == ServiceControllerStatus.ContinuePending ||
                            l_ServiceController.Status == ServiceControllerStatus.PausePending ||
                            l_ServiceController.Status == ServiceControllerStatus.Paused)
                            {
                            Log4cplus.INFO_LogMessage(String.Format("Info:Stop Service:{0} The service status was {1}",
                                a_szServiceName, l_ServiceController.Status));
                            l_ServiceController.Stop();
                            }
                        }
                    catch (Exception inException)
                        {
                        // A refused Stop is only logged. The wait still runs, so a service that
                        // will not stop ends in the timeout path and its processes are killed.
                        Log4cplus.ERROR_LogMessage(String.Format("Error: Exception occured in stop service:{0}, the service status was {1}, System Description {2}",
                            a_szServiceName, l_ServiceController.Status, inException.Message));
                        }


                    try
                        {
                        // Any exception here, not only a timeout, leads to the kill fallback.
                        l_ServiceController.WaitForStatus(ServiceControllerStatus.Stopped, l_RequiredTimeout);
                        }
                    catch (Exception inException)
                        {
                        Log4cplus.ERROR_LogMessage(String.Format("Error: Stop Servers TimeOut happened, System Description {0} ", inException.Message));
                        // The result is replaced by the kill result, so a stop that timed out
                        // still returns true when the kill pass completes without an exception.
                        l_bRetVal = KillProcessList(a_processToKillList);

                        if (l_bRetVal == false)
                            {
                            Log4cplus.ERROR_LogMessage(String.Format("Error: Failed to kill agent process"));
                            l_bRetVal = false;
                            }
                        else
                            {
                            l_bRetVal = true;
                            }

                        }
                    }


                }
            catch (Exception e)
                {
                Log4cplus.ERROR_LogMessage(String.Format("Exception: Occurred errCode {0}, System Description {1}",
                    Marshal.GetLastWin32Error(), e.Message));
                l_bRetVal = false;
                }


            Log4cplus.DEBUG_LogMessage("Leave");
            return (l_bRetVal);

            }


        /// <summary>
        /// Waits up to RequiredTimeout milliseconds for DesiredStatus; for example, 30000 waits 30
        /// seconds. There is no case-insensitive scan here: the name goes straight to the
        /// ServiceController constructor. The result is false on a timeout or on any other failure
        /// while waiting.
        /// </summary>
        public static bool
            WaitForServiceStatus(
            String
            a_szServiceName,
            ServiceControllerStatus
            DesiredStatus,
            uint
            RequiredTimeout)
            {
            Log4cplus.DEBUG_LogMessage("Enter");
            bool l_bRetVal = true;
            ServiceController l_ServiceController = null;

            try
                {
                l_ServiceController = new ServiceController(a_szServiceName);
                
                TimeSpan l_RequiredTimeout = TimeSpan.FromMilliseconds(RequiredTimeout);


                if (l_ServiceController == null)
                    {
                    Log4cplus.INFO_LogMessage(String.Format("The Service not install {0}", a_szServiceName));
                    }
                else
                    {
                    try
                        {
                        l_ServiceController.WaitForStatus(DesiredStatus, l_RequiredTimeout);
                        }
                    catch (System.ServiceProcess.TimeoutException inException)
                        {
                        // The ServiceProcess TimeoutException is caught first, so a plain timeout
                        // gets a short log and other failures get the fuller one below.
                        Log4cplus.ERROR_LogMessage(String.Format("Error:Stop Servers TimeOut happened, System Description {0} ", inException.Message));

                        l_bRetVal = false;
                        }
                    catch (Exception inException)
                        {
                        // If reading Status here throws as well, the outer catch logs it and still
                        // returns false.
                        Log4cplus.ERROR_LogMessage(String.Format("Exception:Stop Service:{0} Occurred, The service status was {1}",
                            a_szServiceName, l_ServiceController.Status));

                        Log4cplus.ERROR_LogMessage(String.Format("Exception: Occurred errCode {0}, System Description {1}",
                            Marshal.GetLastWin32Error(), inException.Message));
                        l_bRetVal = false;
                        }
                    }


                }
            catch (Exception e)
                {
                Log4cplus.ERROR_LogMessage(String.Format("Exception: Occurred errCode {0}, System Description {1}",
                    Marshal.GetLastWin32Error(), e.Message));
                l_bRetVal = false;
                }


            Log4cplus.DEBUG_LogMessage("Leave");
            return (l_bRetVal);
            }



        /// <summary>
        /// Kills each running process whose name, with the part after its last dot removed and
        /// lowercased, equals a lowercased list entry, so entries must be bare names. A failed Kill
        /// is logged and skipped. The result is true unless enumeration throws or an entry is null,
        /// and a null or empty list does nothing and returns true.
        /// </summary>
        public static bool
            KillProcessList(
            String[]
            a_processToKillList)
            {
            bool l_bRetVal = true;
            String processedName = null;

            try 
            {
                Log4cplus.DEBUG_LogMessage("Enter");
                if (a_processToKillList == null || a_processToKillList.Length == 0)
                {
                    Log4cplus.INFO_LogMessage(String.Format("Info: No Process list to kill supplied"));
                }
                else
                {
                //doit can run with file name like doit.906
                //the clean name is doit
                foreach (Process process in Process.GetProcesses())
                {
                    // For example, a process named doit.906 becomes doit: the entry DOIT matches
                    // it, but doit.exe never does.
                    processedName = Path.GetFileNameWithoutExtension(process.ProcessName).ToLowerInvariant();
                    // A duplicate entry runs Kill again on the same process; any exception from
                    // the repeat is caught by the per-process handler.
                    foreach (String processToKill in a_processToKillList)
                    {
                        if (processedName != processToKill.ToLowerInvariant())
                            continue;

                        try
                        {
                            Log4cplus.INFO_LogMessage(String.Format("Info: Kill Process {0} ID {1}", process.ProcessName, process.Id));
                            // Kill does not wait for the process to exit, so it may still be
                            // ending when this method returns.
                            process.Kill();
                        }
                        catch (Exception inException)
                        {
                            Log4cplus.ERROR_LogMessage(String.Format(" Error: Exception occurred when try to Kill  Process  {0} ,System Error {1}, System Description {2} ",
                                                process.ProcessName, Marshal.GetLastWin32Error(), inException.Message));
                        }

                    }
                }


                if(!l_bRetVal)
                {
                Log4cplus.ERROR_LogMessage(String.Format("Error: Failed in KillProcessList"));
                }
                }
            }
            catch (Exception inException)
            {
                Log4cplus.ERROR_LogMessage(String.Format("Exception: Occurred error Code {0}, System Description {1})",
                    Marshal.GetLastWin32Error(), inException.Message));

                l_bRetVal = false;
            }

            Log4cplus.DEBUG_LogMessage("Leave");
            return (l_bRetVal);

            }




        }
    }
