// Part of the start (stubs/Phone): the phone's main thread. The app's work, Device.BeginInvokeOnMainThread
// and the continuations of its awaits run here one at a time, as on a phone.
using System.Collections.Concurrent;
using System.Diagnostics;

namespace Phone;

public class MainThread : SynchronizationContext
{
    readonly BlockingCollection<Action> queue = new();
    readonly Thread thread;
    readonly ActivityListener requests;
    volatile bool stopped;
    int pending;
    long lastWork = Environment.TickCount64;

    public MainThread(Action<Exception> crash)
    {
        thread = new Thread(() =>
        {
            SetSynchronizationContext(this);
            foreach (var work in queue.GetConsumingEnumerable())
            {
                try { if (!stopped) work(); }
                catch (Exception e) { crash(e); }
                Done();
            }
        }) { IsBackground = true };
        thread.Start();
        // A web request in flight counts as work still to come.
        requests = new ActivityListener
        {
            ShouldListenTo = source => source.Name == "System.Net.Http",
            Sample = (ref ActivityCreationOptions<ActivityContext> _) => ActivitySamplingResult.PropagationData,
            ActivityStarted = _ => Interlocked.Increment(ref pending),
            ActivityStopped = _ => Done(),
        };
        ActivitySource.AddActivityListener(requests);
    }

    void Done()
    {
        Interlocked.Exchange(ref lastWork, Environment.TickCount64);
        Interlocked.Decrement(ref pending);
    }

    public bool IsCurrent => Thread.CurrentThread == thread;

    public override void Post(SendOrPostCallback d, object state)
    {
        Interlocked.Increment(ref pending);
        queue.Add(() => d(state));
    }

    public override void Send(SendOrPostCallback d, object state)
    {
        if (IsCurrent) { d(state); return; }
        Exception error = null;
        using var done = new ManualResetEventSlim();
        Post(_ => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } }, null);
        done.Wait();
        if (error != null) throw error;
    }

    /// <summary>Returns once nothing has run here for the given time.</summary>
    public void WaitIdle(int milliseconds)
    {
        while (Volatile.Read(ref pending) > 0 || Environment.TickCount64 - Interlocked.Read(ref lastWork) < milliseconds)
            Thread.Sleep(20);
    }

    public void Stop()
    {
        stopped = true;
        requests.Dispose();
    }
}
