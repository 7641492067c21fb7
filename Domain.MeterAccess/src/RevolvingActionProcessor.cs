/*
 * Starts a worker thread in the constructor that loops on the current MeterAction and calls the
 * matching adapter step. CompleteAction feeds each step's result back as the next action, so steps
 * chain on their own. The Action setter stores the new value under a lock, signals the event and
 * blocks until the action carries the Idle or ContinuouslyRead bit. Abort ends the loop, and an
 * overflow shutdown closes the connection and then raises OnErrorIdle.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using Norvatec.FlowGate500.Domain.Frontend.I18n;

namespace Norvatec.FlowGate500.Domain.MeterAccess
{
    /// <summary>
    /// * Abstraction of an action thread according to pattern 'single threaded apartment'.
    /// * Runs continuously with a configurable heart beat interval.
    /// * States changes are controlled by passing trigger events that will be picked up with
    ///   next cycle.
    /// </summary>
    public class RevolvingActionProcessor : IDisposable
    {
        private readonly WaitHandle actionTrigger = new AutoResetEvent(false);

        private readonly IActionProcessorAdapter meterAdapter;

        /// <summary>
        /// Written under actionLock by the setter and by CompleteAction.
        /// </summary>
        private MeterAction action = MeterAction.Idle;

        private readonly object actionLock = new object();

        private Thread meterActionThread;

        public RevolvingActionProcessor(IActionProcessorAdapter meterAdapter)
        {
            this.meterAdapter = meterAdapter;
            // The thread starts at once, so the worker is already idling before any caller sets an
            // action.
            meterActionThread =
                new Thread(par => ProcessContinuously(par));
            meterActionThread.Start();
        }

        public event EventHandler OnErrorIdle;

        public MeterAction Action
        {
            get
            {
                return action;
            }

            set
            {
                lock (actionLock)
                {
                    action = value;
                }
                ((AutoResetEvent)actionTrigger).Set();
                // A timeout of 0 means the wait has no limit. Only the combined
                // Idle|ContinuouslyRead value gets 2500 ms, and that value already passes the
                // first check.
                var timeout = 0;
                if (action == (MeterAction.Idle | MeterAction.ContinuouslyRead))
                {
                    timeout = 2500;
                }
                // For example, after setting Connect the caller blocks until ConnectAction returns
                // a value with one of these bits. Abort has neither bit, so that wait ends only
                // when the worker clears meterActionThread.
                WaitOnActionCompletion((int)(MeterAction.Idle | MeterAction.ContinuouslyRead), timeout);
            }
        }

        public bool OverflowErrorThresholdShutdown { get; set; }

        public void Dispose()
        {
            // The worker leaves its loop, calls CloseConnectionAction and clears meterActionThread
            // before the setter returns.
            Action = MeterAction.Abort;

            Thread.Sleep(10);

            if (meterActionThread == null)
            {
                return;
            }

            meterActionThread.Abort();
            meterActionThread = null;
        }

        public void ErrorIdle(EventArgs e)
        {
            // The local copy keeps a handler removed on another thread from causing a null call
            // between the check and the invoke.
            EventHandler myEvent = OnErrorIdle;
            if (myEvent != null)
            {
                myEvent(this, e);
            }
        }

        private void ProcessContinuously(object par)
        {
            // Set language and culture for message box
            Thread.CurrentThread.CurrentCulture = CultureInfo.CurrentCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture(I18N.GetUserLanguage()); // user language

            // Cleared once at start. If it is set later, the next pass replaces the current action
            // with CloseConnection.
            OverflowErrorThresholdShutdown = false;
            var done = false;
            do
            {
                if (OverflowErrorThresholdShutdown)
                {
                    action = MeterAction.CloseConnection;
                }
                // Values that match no case, such as None, Reconnect or Idle|ContinuouslyRead, go
                // straight to the next pass without waiting.
                switch (action)
                {
                    case MeterAction.Connect:
                        CompleteAction(MeterAction.Connect, meterAdapter.ConnectAction());
                        break;

                    case MeterAction.SynchronizeRegisters:
                        CompleteAction(MeterAction.SynchronizeRegisters, meterAdapter.SynchronizeRegisterAction());
                        break;

                    case MeterAction.DownloadParameters:
                        CompleteAction(MeterAction.DownloadParameters, meterAdapter.DownloadParametersAction());
                        break;

                    case MeterAction.PrepareContinuousRead:
                        CompleteAction(MeterAction.PrepareContinuousRead, meterAdapter.PrepareReadAction());
                        break;

                    case MeterAction.ContinuouslyRead:
                        // The result is discarded, so the read repeats on every pass until a
                        // caller sets another action.
                        meterAdapter.ContinuousReadAction();
                        break;

                    case MeterAction.ExecuteCommand:
                        CompleteAction(MeterAction.ExecuteCommand, meterAdapter.ExecuteAction());
                        break;

                    case MeterAction.CloseConnection:
                        CompleteAction(MeterAction.CloseConnection, meterAdapter.CloseConnectionAction());
                        // The flag is reset before OnErrorIdle is raised, so the next pass does
                        // not force CloseConnection again.
                        if (OverflowErrorThresholdShutdown)
                        {
                            OverflowErrorThresholdShutdown = false;
                            ErrorIdle(new EventArgs());
                        }
                        break;

                    case MeterAction.Idle:
                        // Wakes after 1000 ms or when the setter signals, then reads the action
                        // again.
                        actionTrigger.WaitOne(1000);
                        break;

                    case MeterAction.Abort:
                        done = true;
                        break;
                }
            }
            while (meterActionThread != null && done == false && (meterActionThread.ThreadState != System.Threading.ThreadState.Stopped && meterActionThread.ThreadState != System.Threading.ThreadState.Aborted));

            meterAdapter.CloseConnectionAction();

            // Clearing the field releases a caller that is waiting on Abort in
            // WaitOnActionCompletion.
            meterActionThread = null;
        }

        /// <summary>
        /// The result is applied only if the action still equals the step that ran. For example,
        /// Abort set during Connect survives ConnectAction's return.
        /// </summary>
        private void CompleteAction(MeterAction started, MeterAction result)
        {
            lock (actionLock)
            {
                if (action == started)
                {
                    action = result;
                }
            }
        }

        /// <summary>
        /// Polls Action without sleeping. It returns false if meterActionThread becomes null, or
        /// the time limit passes, before a matching bit appears.
        /// </summary>
        private bool WaitOnActionCompletion(int waitOnStatus, long timeoutInMS)
        {
            var actionComplete = false;
            var stopWatch = new Stopwatch();
            stopWatch.Start();
            do
            {
                if ((((int)Action) & waitOnStatus) != 0)
                {
                    actionComplete = true;
                }
            }
            while ((meterActionThread != null && (actionComplete == false & (stopWatch.ElapsedMilliseconds < timeoutInMS | timeoutInMS <= 0))));
            return actionComplete;
        }
    }
}
