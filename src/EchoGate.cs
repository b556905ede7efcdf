namespace MuckShrineOfTheMountain
{
    // Remembers the line we poured ourselves and lets one copy through. The echo and the announce
    // both run on the host, so the host hears its own shrine twice. Counting the copies is not
    // enough: chat uses reliable-ordered TCP, so the broadcast can reach the host after the local
    // line. The caller supplies the clock; Time.time is a process-wide clock, not session state.
    internal sealed class EchoGate
    {
        string line;
        /// <summary>
        /// NaN marks "nothing remembered". Every comparison with NaN is false, so the first line
        /// always passes.
        /// </summary>
        float at = float.NaN;

        // The same line again, inside the window, is the echo of our own broadcast.
        public bool Allow(string message, float now, float window = 2f)
        {
            // now >= at rejects a clock that moved backwards, which treats the line as new rather
            // than as an echo. The window is half-open: a repeat at exactly 2 seconds prints
            // again.
            if (!float.IsNaN(at) && message == line && now >= at && now - at < window)
                return false;

            // Each line that passes restarts the window. A third copy two seconds after the first
            // still counts as new.
            line = message;
            at = now;
            return true;
        }

        // A delayed broadcast must not outlive the session that poured the line.
        public void Reset()
        {
            line = null;
            at = float.NaN;
        }
    }
}
