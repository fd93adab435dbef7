/*
 * Measures time intervals with DateTime.Now. SetStart marks a start, SetStop closes an interval
 * and adds it to TimeList and SummaryTimeSpan, and SetCheckpoint closes one interval and opens the
 * next at the same instant. Unless auto-start is on, SetStart must come before the first SetStop,
 * or the interval is measured from DateTime.MinValue.
 */
namespace Valsabex.Common
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    public class StopWatch
    {
        private readonly bool m_AutoStart = false;
        private readonly List<DateTime> m_StopList = new List<DateTime>();
        private DateTime m_Start;
        private DateTime m_Stop;

        public StopWatch()
        {
            this.Reset();
        }

        public StopWatch(bool pAutoStart)
        {
            m_AutoStart = pAutoStart;
            this.Reset();
        }

        /// <summary>
        /// Lists each interval rounded to whole milliseconds, for example "120ms; 80ms; " with a
        /// trailing separator, or "" before any stop.
        /// </summary>
        private string GetMeasurement()
        {
            if (m_StopList.Count == 0)
                return "";
            StringBuilder sb = new StringBuilder();
            foreach (TimeSpan time in TimeList)
                sb.AppendFormat("{0:0}ms; ", time.TotalMilliseconds);

            return sb.ToString();
        }

        /// <summary>
        /// Clears the recorded intervals and the total, but keeps the old start time unless
        /// auto-start sets a new one.
        /// </summary>
        public void Reset()
        {
            m_StopList.Clear();
            TimeList.Clear();
            SummaryTimeSpan = new TimeSpan();
            if (m_AutoStart)
                SetStart();
        }

        /// <summary>
        /// For a start at 0 ms, a checkpoint at 120 ms and a stop at 200 ms, TimeList holds 120 and
        /// 80 ms and SummaryTimeSpan is 200 ms.
        /// </summary>
        public void SetCheckpoint()
        {
            this.SetStop();
            this.m_Start = this.m_Stop;
        }

        public void SetStart()
        {
            m_Start = DateTime.Now;
        }

        /// <summary>
        /// The interval runs from the current start, which SetStop itself doesn't move. Repeated
        /// SetStop calls therefore each measure from the same start, and the total counts
        /// overlapping time.
        /// </summary>
        public void SetStop()
        {
            m_Stop = DateTime.Now;
            m_StopList.Add(m_Stop);
            SummaryTimeSpan = SummaryTimeSpan.Add(LastTimeSpan);
            TimeList.Add(LastTimeSpan);
        }

        public TimeSpan LastTimeSpan
        {
            get
            {
                return m_Stop.Subtract(m_Start);
            }
        }

        public string MeasurementText
        {
            get { return GetMeasurement(); }
        }

        public TimeSpan SummaryTimeSpan { get; private set; }

        public List<TimeSpan> TimeList { get; } = new List<TimeSpan>();

    }
}
