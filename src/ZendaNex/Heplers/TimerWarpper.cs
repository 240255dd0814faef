/*
 * Wraps System.Threading.Timer.Change so callers get a single bool: false when Change reports
 * failure or throws, for example on a disposed timer or an out-of-range span, with the cause
 * logged instead of propagated.
 */
using System;
using FenbeRex.ZendaNex.UnmanagedInterface;
using System.Threading;
using System.Runtime.InteropServices;

namespace FenbeRex.ZendaNex.Heplers
{
    public class TimerWarpper
    {
        public static bool TimerChangeSetting( Timer TimerObj, TimeSpan tsDueTime, TimeSpan tsPeriod )
        {
            Log4cplus.DEBUG_LogMessage( "Enter" );

            bool Success = true;

            try
            {
                // Change reschedules the timer in place; a due time of Timeout.InfiniteTimeSpan
                // stops callbacks without disposing it.
                Success = TimerObj.Change( tsDueTime, tsPeriod );
                if ( false == Success )
                {
                    Log4cplus.ERROR_LogMessage( string.Format( "Error: Patch Management, Failed in changing TimerObj" ) );
                }
            }
            catch ( System.Exception ex )
            {
                Log4cplus.ERROR_LogMessage( string.Format( "Exception: Occurred error Code {0}, System Description {1})", Marshal.GetLastWin32Error(), ex.Message ) );

                Success = false;
            }

            Log4cplus.DEBUG_LogMessage( "Leave" );

            return ( Success );
        }
    }
}
