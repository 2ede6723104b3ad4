using System;

//================================================
/// <summary> A moment in time. Used as an appointment for whatever refills every N seconds. </summary>
public class TimeStamp
{
    DateTime m_time;

    /// <summary> Negative seconds make a moment in the past. </summary>
    public TimeStamp( int secondsFromNow )
    {
        m_time = DateTime.UtcNow.AddSeconds( secondsFromNow );
    }

    public static TimeStamp Current
    {
        get { return new TimeStamp( 0 ); }
    }

    //================================================
    /// <summary> Cycles due: 0 before the appointment, and at or after it 1 plus the whole cycles
    /// since. Rescheduling moves the appointment on by that many cycles. </summary>
    public int Appointment_GetElapsedCycles( int cycleSeconds, bool reschedule )
    {
        TimeSpan sinceAppointment = DateTime.UtcNow - m_time;
        if( sinceAppointment < TimeSpan.Zero )
        {
            return 0;
        }

        int cycles = 1 + (int)( sinceAppointment.TotalSeconds / cycleSeconds );
        if( reschedule )
        {
            m_time = m_time.AddSeconds( (double)cycles * cycleSeconds );
        }
        return cycles;
    }
}
