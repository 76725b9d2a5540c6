/*
 * Helpers for running WinForms code off the xUnit threads. Run gives each scenario its own STA
 * thread and rethrows its failure. Pump and PumpUntil process window messages while waiting, and
 * Field and Call reach private members by reflection. WhenOpen polls with a WinForms timer, so it
 * fires only while a message loop on the same thread runs, either a pump here or a modal dialog's
 * own.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using Xunit;

namespace FC10EthControlApplication.Tests
{
    // Runs a scenario on its own STA thread, the way the program runs its forms.
    static class UiThread
    {
        public static void Run(Action scenario)
        {
            // The exception is caught on the STA thread and rethrown wrapped on the calling
            // thread, where xUnit sees it.
            Exception failure = null;
            Thread thread = new Thread(() =>
            {
                try { scenario(); }
                catch (Exception ex) { failure = ex; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // A scenario still running after two minutes fails the test as hung.
            Assert.True(thread.Join(TimeSpan.FromMinutes(2)), "UI scenario hung");
            if (failure != null)
                throw new Exception("UI scenario failed", failure);
        }

        // Answers the next dialog of type T that opens, from the dialog's own message loop.
        public static void WhenOpen<T>(Action<T> answer) where T : Form
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // Only a visible form counts, so a dialog created but not yet shown waits for a
                // later tick.
                T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (dialog == null)
                    return;
                timer.Stop();
                timer.Dispose();
                answer(dialog);
            };
            timer.Start();
        }

        public static T Field<T>(object owner, string name)
        {
            // Looks only at fields declared or public on the runtime type; a wrong name gives null
            // from GetField and a NullReferenceException here.
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        public static object Call(object owner, string name, params object[] args)
        {
            return owner.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(owner, args);
        }

        // Pumps the form's messages until the condition holds, for 10 seconds at most.
        public static void PumpUntil(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!condition() && DateTime.Now < end)
                Pump(50);
            // The condition is checked once more after the loop, so a timeout fails with "timed
            // out".
            Assert.True(condition(), "timed out");
        }

        public static void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }
    }
}
