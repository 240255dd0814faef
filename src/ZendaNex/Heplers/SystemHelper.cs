/*
 * Finds the time of the last system boot and formats it through a caller-supplied format string
 * that receives seven arguments: year, month, day, hour, minute, second and millisecond.
 * GetLastBootTime tries three sources in order, the System Up Time performance counter, WMI's
 * Win32_OperatingSystem.LastBootUpTime and the workstation statistics start time from
 * NetStatisticsGet, moving on whenever one reports failure or yields an empty string. Each source
 * clears the output first, catches its own exceptions and returns an Error object.
 */
using FenbeRex.ZendaNex.UnmanagedInterface;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Management;

namespace FenbeRex.ZendaNex.Heplers
{
    public class SystemHelper
    {
        /// <summary>
        /// Example: format "{3:D2}:{4:D2}" gives only hour and minute, such as "09:05"; unused
        /// arguments are ignored, but a placeholder index above 6 makes string.Format throw in
        /// every source, so all three come back empty and the final failure is set.
        /// </summary>
        public static Error.Error GetLastBootTime( string a_szFormatString, ref string a_pBootTime )
        {
            Log4cplus.DEBUG_LogMessage( "Enter" );

            Error.Error err = new Error.Error();

            a_pBootTime = string.Empty;

            try
            {
                err = GetLastBootTimeUsingPerformanceCounter( a_szFormatString, ref a_pBootTime );
                // Both checks are needed because the performance counter source returns without
                // error and with an empty string when the System category is missing.
                if ( true == err.Success && false == string.IsNullOrEmpty( a_pBootTime ) )
                {
                    Log4cplus.INFO_LogMessage( string.Format( "Get last boot time using performance counter - {0}", a_pBootTime ) );
                }
                else
                {
                    err.Reset();

                    Log4cplus.WARN_LogMessage( " Failed to get last boot time using performance counter" );

                    err = GetLastBootTimeUsingWMI( a_szFormatString, ref a_pBootTime );
                    if ( true == err.Success && false == string.IsNullOrEmpty( a_pBootTime ) )
                    {
                        Log4cplus.INFO_LogMessage( string.Format( "Get last boot time using wmi - {0}", a_pBootTime ) );
                    }
                    else
                    {
                        err.Reset();

                        Log4cplus.WARN_LogMessage( "Failed to get last boot time using wmi" );

                        err = GetLastBootTimeUsingNetStatistics( a_szFormatString, ref a_pBootTime );
                        if ( true == err.Success && false == string.IsNullOrEmpty( a_pBootTime ) )
                        {
                            Log4cplus.INFO_LogMessage( string.Format( "Get last boot time using net statistics - {0}", a_pBootTime ) );
                        }
                        else
                        {
                            // Reached only when all three sources failed; a_pBootTime is empty
                            // because each source cleared it before trying.
                            err.SetError( 0, "Failed to get last boot time using net statistics" );

                            Log4cplus.ERROR_LogMessage( err.BuildErrorReport() );
                        }
                    }
                }
            }
            catch ( System.Exception ex )
            {
                err.SetError( ex );

                Log4cplus.ERROR_LogMessage( err.BuildErrorReport() );
            }

            Log4cplus.DEBUG_LogMessage( "Leave" );

            return ( err );
        }

        /// <summary>
        /// Retrieve the system boottime using performance counter
        /// </summary>
        /// <param name="a_szFormatString">Include 7 {number} parameters to format the boottime </param>
        /// <param name="a_pBootTime">The boot time</param>
        /// <returns>Return error class</returns>
        protected static Error.Error GetLastBootTimeUsingPerformanceCounter( string a_szFormatString, ref string a_pBootTime )
        {
            Log4cplus.DEBUG_LogMessage( "Enter" );

            Error.Error err = new Error.Error();

            TimeSpan SystemUptime = TimeSpan.MinValue;

            System.DateTime SystemBootTime = DateTime.MinValue;

            a_pBootTime = string.Empty;

            try
            {
                // Without the System category nothing is read and the output stays empty, which
                // the caller treats as a failure.
                if ( true == PerformanceCounterCategory.Exists( "System" ) )
                {
                    using ( PerformanceCounter upTime = new PerformanceCounter( "System", "System Up Time" ) )
                    {
                        // The first read is discarded because a newly created counter can return 0
                        // on its first sample; the second read is the uptime in seconds.
                        upTime.NextValue();

                        SystemUptime = TimeSpan.FromSeconds( upTime.NextValue() );
                    }

                    SystemBootTime = DateTime.Now;

                    // Boot time is the current local time minus the uptime: at 10:00:00.000 with
                    // 3600.5 seconds up, the result is 08:59:59.500.
                    SystemBootTime = SystemBootTime.AddTicks( -1 * SystemUptime.Ticks );

                    a_pBootTime = string.Format( a_szFormatString, SystemBootTime.Year, SystemBootTime.Month, SystemBootTime.Day,
                                        SystemBootTime.Hour, SystemBootTime.Minute, SystemBootTime.Second, SystemBootTime.Millisecond );
                }
            }
            catch ( System.Exception ex )
            {
                err.SetError( ex );

                Log4cplus.ERROR_LogMessage( err.BuildErrorReport() );

                a_pBootTime = string.Empty;
            }

            Log4cplus.DEBUG_LogMessage( "Leave" );

            return ( err );
        }

        /// <summary>
        /// Retrieve the system boottime using WMI
        /// </summary>
        /// <param name="a_szFormatString">Include 7 {number} parameters to format the boottime</param>
        /// <param name="a_pBootTime">The boot time</param>
        /// <returns>Return error class</returns>
        protected static Error.Error GetLastBootTimeUsingWMI( string a_szFormatString, ref string a_pBootTime )
        {
            Log4cplus.DEBUG_LogMessage( "Enter" );

            Error.Error err = new Error.Error();

            ManagementObjectSearcher MOSearcher = null;

            a_pBootTime = string.Empty;

            System.DateTime SystemBootTime = DateTime.MinValue;

            string lastBootUpStr = null;

            try
            {
                // The using blocks dispose the searcher and the result collection, and the inner
                // using disposes each returned object.
                using ( MOSearcher = new ManagementObjectSearcher( new SelectQuery( "SELECT LastBootUpTime FROM Win32_OperatingSystem" ) ) )
                using ( ManagementObjectCollection MOResults = MOSearcher.Get() )
                {
                    foreach ( ManagementObject wmi_OS in MOResults )
                    {
                        using ( wmi_OS )
                        {
                            // An instance with a null or empty LastBootUpTime is skipped and the
                            // loop moves on to the next one.
                            if ( null != wmi_OS.Properties["LastBootUpTime"] && null != wmi_OS.Properties["LastBootUpTime"].Value )
                            {
                                lastBootUpStr = wmi_OS.Properties["LastBootUpTime"].Value.ToString();

                                if ( false == string.IsNullOrEmpty( lastBootUpStr ) )
                                {
                                    // ManagementDateTimeConverter.ToDateTime parses the DMTF
                                    // datetime string WMI returns and converts it to local time.
                                    SystemBootTime = ManagementDateTimeConverter.ToDateTime( lastBootUpStr );

                                    a_pBootTime = string.Format( a_szFormatString, SystemBootTime.Year, SystemBootTime.Month, SystemBootTime.Day,
                                                        SystemBootTime.Hour, SystemBootTime.Minute, SystemBootTime.Second, SystemBootTime.Millisecond );

                                    // The first instance with a usable value wins; if none has
                                    // one, the output stays empty with no error set.
                                    break;
                                }
                            }
                        }
                    }
                }

            }
            catch ( System.Exception ex )
            {
                err.SetError( ex );

                Log4cplus.ERROR_LogMessage( err.BuildErrorReport() );

                a_pBootTime = string.Empty;
            }

            Log4cplus.DEBUG_LogMessage( "Leave" );

            return ( err );
        }

        /// <summary>
        /// Retrieve the system boottime using net statistics
        /// </summary>
        /// <param name="a_szFormatString">Include 7 {number} parameters to format the boottime</param>
        /// <param name="a_pBootTime">The boot time</param>
        /// <returns>Return error class</returns>
        protected static Error.Error GetLastBootTimeUsingNetStatistics( string a_szFormatString, ref string a_pBootTime )
        {
            Log4cplus.DEBUG_LogMessage( "Enter" );

            Error.Error err = new Error.Error();

            System.DateTime SystemBootTime = DateTime.MinValue;

            a_pBootTime = string.Empty;

            IntPtr bufPtr = IntPtr.Zero;

            int nReturn = 0;

            try
            {
                // A null server name means the local computer; the call allocates the statistics
                // buffer and stores its address in bufPtr.
                nReturn = ExternCalls.NetStatisticsGet( null, "LanmanWorkstation", 0, 0, ref bufPtr );
                if ( 0 != nReturn )
                {
                    // A nonzero return is the API's status code and is kept as the error number.
                    err.SetError( nReturn, "Failed get Net Statistics API" );

                    Log4cplus.ERROR_LogMessage( err.BuildErrorReport() );

                    a_pBootTime = string.Empty;
                }
                else
                {
                    // PtrToStructure copies the structure out of the unmanaged buffer, so pInfo
                    // stays usable after the buffer is freed.
                    STAT_WORKSTATION_0 pInfo = ( STAT_WORKSTATION_0 )Marshal.PtrToStructure( bufPtr, typeof( STAT_WORKSTATION_0 ) );

                    // StatisticsStartTime is read as a Windows file time, which
                    // DateTime.FromFileTime converts to local time.
                    SystemBootTime = DateTime.FromFileTime( pInfo.StatisticsStartTime );

                    a_pBootTime = string.Format( a_szFormatString, SystemBootTime.Year, SystemBootTime.Month, SystemBootTime.Day,
                                        SystemBootTime.Hour, SystemBootTime.Minute, SystemBootTime.Second, SystemBootTime.Millisecond );
                }
            }
            catch ( System.Exception ex )
            {
                err.SetError( ex );

                Log4cplus.ERROR_LogMessage( err.BuildErrorReport() );

                a_pBootTime = string.Empty;
            }
            finally
            {
                // Freeing in finally releases the API buffer on success and on any exception after
                // the call; the pointer check skips it when nothing was allocated.
                if ( IntPtr.Zero != bufPtr )
                {
                    ExternCalls.NetApiBufferFree( bufPtr );
                }
            }

            Log4cplus.DEBUG_LogMessage( "Leave" );

            return ( err );
        }
    }
}
