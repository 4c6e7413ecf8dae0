using System;
using System.Threading;
using System.Windows.Forms;

namespace TraceVoice.Tests
{
    /// <summary>
    /// One STA thread with a message loop for the windows of all tests. Under Mono the WinForms
    /// synchronization context hands every post (the windows' awaits, the audio controls' events)
    /// to the first thread that used it, so the windows live on one thread that stays.
    /// </summary>
    internal static class UiThread
    {
        private static readonly Lazy<Control> Marshal = new Lazy<Control>(Start);

        public static void Invoke(Action action) => Marshal.Value.Invoke(action);

        public static void Post(Action action) => Marshal.Value.BeginInvoke(action);

        private static Control Start()
        {
            Control control = null;
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                control = new Control();
                control.CreateControl();
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
            return control;
        }
    }
}
